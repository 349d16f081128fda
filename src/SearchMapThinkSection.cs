/*
 * Tracks used hex cells and the free cells touching them, keyed by positionCode. EntryPosition
 * throws on a cell already used, drops it from every free set and marks it used. It then records
 * each unused neighbour in the set of its priority slot. GetNextPosition checks a cell's
 * neighbours in the same priority order and returns the first recorded as free. Free therefore
 * means next to a used cell and not itself used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SearchMapThinkSection {

  private static HexPosition.Direction[] directionPriorityLeftTable = new HexPosition.Direction[]{
    HexPosition.Direction.Down,
    HexPosition.Direction.LeftDown,
    HexPosition.Direction.RightDown,
    HexPosition.Direction.LeftUp,
    HexPosition.Direction.RightUp,
    HexPosition.Direction.Up,
  };

  private static HexPosition.Direction[] directionPriorityRightTable = new HexPosition.Direction[]{
    HexPosition.Direction.Down,
    HexPosition.Direction.RightDown,
    HexPosition.Direction.LeftDown,
    HexPosition.Direction.RightUp,
    HexPosition.Direction.LeftUp,
    HexPosition.Direction.Up,
  };






  
  /// <summary>
  /// Indexed by position in the priority table used at entry, not by direction value. The array has
  /// Direction.Max slots and only the first six are filled.
  /// </summary>
  OrderedDictionary<string, HexPosition>[]    mEmptyDictTable = new OrderedDictionary<string, HexPosition>[(int)HexPosition.Direction.Max];
  Dictionary<string, HexPosition>             mUsedDict       = new Dictionary<string, HexPosition>();






  
  public SearchMapThinkSection() {
    Initialize();
  }

  public void Initialize() {
    mUsedDict.Clear();
    for (int i = 0; mEmptyDictTable.Length > i; ++i) {
      mEmptyDictTable[i] = new OrderedDictionary<string, HexPosition>();
    }
  }

  public void EntryPosition(HexPosition position) {
    string code = position.positionCode;

    HexPosition usedPosition;
    if (mUsedDict.TryGetValue(code, out usedPosition)) {
      throw new Exception("使用済の場所を使用しようとしました");
    }

    RemoveEmptyPosition(position);
    mUsedDict[code] = position;

    // Cells with x above 0 prefer right-side moves; x of 0 or less prefers the left.
    HexPosition.Direction[] table = (position.x > 0 ? directionPriorityRightTable : directionPriorityLeftTable);
    for (int dir_i = 0; table.Length > dir_i; ++dir_i) {
      HexPosition neighbour = position.Next(table[dir_i]);
      string neighbourCode = neighbour.positionCode;
      if (mUsedDict.TryGetValue(neighbourCode, out usedPosition)) {
        continue;
      }

      // A neighbour recorded under several slots has several entries; RemoveEmptyPosition clears
      // all of them when the cell is used.
      mEmptyDictTable[dir_i][neighbourCode] = neighbour;
    }
  }

  public HexPosition GetNextPosition(HexPosition basePosition, out HexPosition.Direction direction) {
    HexPosition.Direction[] table = (basePosition.x > 0 ? directionPriorityRightTable : directionPriorityLeftTable);
    for (int dir_i = 0; table.Length > dir_i; ++dir_i) {
      HexPosition neighbour = basePosition.Next(table[dir_i]);
      if (IsEmptyPosition(neighbour)) {
        direction = table[dir_i];
        return neighbour;
      }
    }

    // When no neighbour is free, the caller gets Direction.Max and a default HexPosition, so it
    // must check the direction before using the position.
    direction = HexPosition.Direction.Max;
    return new HexPosition();
  }

  bool IsEmptyPosition(HexPosition position) {
    string code = position.positionCode;
    {
      HexPosition outPosition;
      for (int idx = 0; idx < mEmptyDictTable.Length; ++idx) {
        if (mEmptyDictTable[idx].TryGetValue(code, out outPosition)) {
          return true;
        }
      }
    }
    return false;
  }

  void RemoveEmptyPosition(HexPosition position) {
    string code = position.positionCode;
    for (int idx = 0; idx < mEmptyDictTable.Length; ++idx) {
      mEmptyDictTable[idx].Remove(code);
    }
  }
}
