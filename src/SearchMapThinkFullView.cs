/*
 * Hands out hex positions from a queue seeded around the origin and refills it below a moving
 * cursor when it empties. Initialize queues seven cells: the origin, two cells straight down, and
 * the lower side neighbours of the origin and of the first down cell. It then puts the cursor on
 * the lowest seed and expands once, giving thirteen queued positions. Each ExpandEmptyList call
 * adds six cells, taking three neighbours of the cursor and stepping it down, twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SearchMapThinkFullView {
  private static HexPosition.Direction[] expandDirection = new HexPosition.Direction[]{
    HexPosition.Direction.LeftDown,
    HexPosition.Direction.RightDown,
    HexPosition.Direction.Down,
  };

  
  HexPosition                      mEmptyPosition;
  Queue                            mEmptyQueue = new Queue();






  
  public SearchMapThinkFullView() {
    Initialize();
  }

  public void Initialize() {
    mEmptyPosition = new HexPosition(0, 0);
    
    mEmptyQueue.Clear();

    mEmptyQueue.Enqueue(mEmptyPosition);

    HexPosition downPos = mEmptyPosition.Next(HexPosition.Direction.Down);
    mEmptyQueue.Enqueue(downPos);
    mEmptyQueue.Enqueue(downPos.Next(HexPosition.Direction.Down));
    
    mEmptyQueue.Enqueue(mEmptyPosition.Next(HexPosition.Direction.LeftDown));
    mEmptyQueue.Enqueue(mEmptyPosition.Next(HexPosition.Direction.RightDown));

    mEmptyQueue.Enqueue(downPos.Next(HexPosition.Direction.LeftDown));
    mEmptyQueue.Enqueue(downPos.Next(HexPosition.Direction.RightDown));

    // The expansion goes on from the lowest seeded cell, so no seed is handed out twice.
    mEmptyPosition = downPos.Next(HexPosition.Direction.Down);
    ExpandEmptyList();
  }

  public void ExpandEmptyList() {

    for (int expandCount = 0; 2 > expandCount; ++expandCount) {
      foreach (HexPosition.Direction dir in expandDirection) {
        HexPosition position = mEmptyPosition.Next(dir);
        mEmptyQueue.Enqueue(position);
      }
      mEmptyPosition = mEmptyPosition.Next(HexPosition.Direction.Down);
    }
  }

  /// <summary>
  /// The refill runs before Dequeue, so the queue is never read while empty.
  /// </summary>
  public HexPosition GetEmptyPosition() {
    if (mEmptyQueue.Count == 0) {
      ExpandEmptyList();
    }
    return (HexPosition)mEmptyQueue.Dequeue();
  }
}
