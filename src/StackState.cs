/*
 * Saves snapshots of a reactive state value on a growable array stack and restores them on Pop,
 * writing the restored value back into state so subscribers see it. Push returns an id, and
 * PushHandle wraps it in an IDisposable whose Dispose pops that entry, so a save can be undone
 * with a using block.
 */
using UniRx;
using System;

/// <summary>
/// プレビュー可能な状態スタック
/// </summary>
public class StackState<T>
{
  static readonly int expandSize = 8;

  int nextIndex;
  int nextId;
  Element[] elementBuffer;

  public ReactiveProperty<T> state;

  public StackState(int maxCount = 16){
    elementBuffer = new Element[maxCount];
    state = new ReactiveProperty<T>();
  }

  public T Value{ get{ return state.Value; } set{ state.Value = value; } }

  /// <summary>
  /// Only the count is reset; ids keep increasing.
  /// </summary>
  public void Clear(){
    nextIndex = 0;
  }

  public int Count{ get { return nextIndex; } }

  public int Push(){
    return Push(state.Value);
  }

  public int Push(T state) {
    if (elementBuffer.Length <= nextIndex){
      Array.Resize(ref elementBuffer, nextIndex + expandSize);
    }

    var id = nextId;
    
    elementBuffer[nextIndex].state = state;
    elementBuffer[nextIndex].id = id;

    if (nextId == Int32.MaxValue)
    {
      nextIndex = 0;
    }
    else
    {
      nextId++;
    }
    nextIndex++;

    return id;
  }

  struct Element{
    public T state;
    public int id;
  }

  public T Pop(){
    if (nextIndex <= 0) throw new InvalidOperationException("要素が空です");
    nextIndex--;

    state.Value = elementBuffer[nextIndex].state;
    return state.Value;
  }

  public T Pop(int id) {
    if (nextIndex <= 0) throw new InvalidOperationException("要素が空です");
    if (id < 0) {
      return Pop();
    }

    for (var i = nextIndex - 1; 0 <= i; i--){
      if (elementBuffer[i].id == id) {
        if (i == nextIndex - 1) {
          state.Value = elementBuffer[i].state;
          nextIndex = i;
          
          return state.Value;
        }else{
          // Removing an entry below the top hands its saved value to the entry above; example:
          // push A (id 0), push B (id 1), then Pop(0) leaves one entry with id 1 holding A, so a
          // later Pop(1) restores A. An unknown id changes nothing.
          elementBuffer[i + 1].state = elementBuffer[i].state;

          for (; i < nextIndex - 1; i++){
            elementBuffer[i] = elementBuffer[i + 1];
          }
          nextIndex--;
          break;
        }
      }
    }

    return state.Value;
  }

  struct Handle : IDisposable{
    public StackState<T> stackState;
    public int id;
    public void Dispose() {
      if (id < 0) return;
      stackState.Pop(id);
      stackState = null;
      id = -1; 
    }
  }

  public IDisposable GetHandle(int id) { return new Handle { stackState = this, id = id }; }
  public IDisposable PushHandle() { return GetHandle(Push()); }
}
