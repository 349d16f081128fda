/*
 * Keeps a tree where each node stores its first and last child, a child count and its previous and
 * next sibling, so inserting and unlinking are a few pointer updates. AddBefore and AddAfter
 * always call Remove on the moved node first, and AddChildLast does so when the child has a
 * parent, so a moved node leaves its old list before joining the new one. Direct children are
 * enumerated by following next, and the whole subtree can be walked depth first.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tree node whose children are kept as a doubly linked list.
/// </summary>
public class NodeBase : IEnumerable<NodeBase>{
  public NodeBase childFirst;
  public NodeBase childLast;
  public int childCount;

  public NodeBase before{ get; private set; }
  public NodeBase next{ get; private set; }

  NodeBase mParent;
  public NodeBase parent {
    get {
      return mParent;
    }
    // Assigning the current parent does nothing, assigning another node appends this as its last
    // child, and assigning null unlinks this from its parent and siblings.
    set {
      if (value != null) {
        if (value != mParent) {
          value.AddChildLast(this);
        }
      }else{
        Remove(this);
      }
    }
  }


  /// <summary>
  /// Unlinks node by moving the parent's first or last pointer past it, lowering the count and
  /// splicing its neighbours together; with no parent only the sibling links are repaired.
  /// </summary>
  public static void Remove(NodeBase node){
      var parent = node.parent;
      if (parent != null) {
        if (parent.childFirst == node) {
          parent.childFirst = node.next;
        }
        if (parent.childLast == node) {
          parent.childLast = node.before;
        }
        parent.childCount--;
        node.mParent = null;
      }
      // node.before is cleared before the next neighbour is patched, so its old value is kept here
      // for that step.
      var oldBefore = node.before;
      if (node.before != null) {
        node.before.next = node.next;
        node.before = null;
      }
      if (node.next != null) {
        node.next.before = oldBefore;
        node.next = null;
      }
  }

  /// <summary>
  /// Inserts node directly in front of this, under this node's parent; example: with children [B],
  /// B.AddBefore(C) gives [C, B], childCount 2, and C becomes childFirst.
  /// </summary>
  public void AddBefore(NodeBase node) {
    Remove(node);

    if (before != null) {
      before.next = node;
    }
    node.before = before;
    node.next = this;
    node.mParent = parent;

    if (parent != null) {
      parent.childCount++;
    }

    if (parent != null && parent.childFirst == this) {
      parent.childFirst = node;
    }

    before = node;
  }

  /// <summary>
  /// Mirror of AddBefore: node goes right after this and replaces this as childLast when this was
  /// last.
  /// </summary>
  public void AddAfter(NodeBase node) {
    Remove(node);

    if (next != null) {
      next.before = node;
    }
    node.before = this;
    node.next = next;
    node.mParent = parent;

    if (parent != null) {
      parent.childCount++;
    }

    if (parent != null && parent.childLast == this) {
      parent.childLast = node;
    }

    next = node;
  }

  public void AddChildLast(NodeBase child) {
    if (child.mParent != null) {
      Remove(child);
    }

    if (childCount == 0) {
      childFirst = child;
      childLast = child;
    }else{
      child.before = childLast;
      childLast.next = child;
      childLast = child;
    }
    childCount++;
    child.mParent = this;
  }

  class ChildEnumerator : System.Collections.Generic.IEnumerator<NodeBase> {
    public ChildEnumerator(NodeBase node) {
      first = node;
    }

    NodeBase first, current;

    public bool MoveNext() {
      if (current == null) {
        if (first == null) {
          return false;
        }else{
          current = first;
          return true;
        }
      }else{
        var node = current.next;
        if (node == null) return false;
        current = node;
        return true;
      }
    }

    public void Reset()
    {
      current = null;
    }

    public NodeBase Current
    {
      get { return current; }
    }

    object IEnumerator.Current
    {
      get { return current; }
    }

    public void Dispose()
    {
      first = null;
      current = null;
    }
  }

  public IEnumerator<NodeBase> GetEnumerator(){
    return new ChildEnumerator(childFirst);
  }

  IEnumerator IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  public IEnumerable GetReclusiveEnumerable() {
    return new ReclusiveEnumerable(this);
  }

  class ReclusiveEnumerable : IEnumerable {
    NodeBase first;

    public ReclusiveEnumerable(NodeBase node) {
      first = node;
    }

    public IEnumerator GetEnumerator() {
      return new Enumerator(first);
    }

    class Enumerator : IEnumerator {
      NodeBase first, current;
      public Enumerator(NodeBase nodeBase) {
        current = null;
        first = nodeBase;
      }

      /// <summary>
      /// Goes to the first child when there is one, otherwise to the next sibling, climbing through
      /// parents until one has a next sibling. Reaching the starting node while climbing ends the
      /// walk, so its own siblings are never visited; example: for R with children A (child X) and
      /// B, the order is R, A, X, B.
      /// </summary>
      public bool MoveNext() {
        if (current == null) {
          current = first;
        }else if (0 < current.childCount) {
          current = current.childFirst;
        }else {
          if (current == first) {
            return false;
          }

          var node = current.next;
          if (node == null) {
            for (var p = current.parent; p != null; p = p.parent){
              if (p == first) {
                return false;
              }
              node = p.next;
              if (node != null) {
                break;
              }
            }
            if (node == null) {
              return false;
            }
          }

          current = node;
        }

        return true;
      }

      public void Reset() {
        current = null;
      }

      public object Current {
        get {
          return current;
        }
      }
    }
  }
}

/// <summary>
/// Typed view over a NodeBase: each accessor forwards to value and casts the linked node back to T.
/// </summary>
public class Node<T> where T : NodeBase{
  public T value;

  public Node(T value) {
    this.value = value;
  }

  public T before { get { return (T)value.before; } }
  public T next { get { return (T)value.next; } }

  public T parent { 
    get { 
      return (T)value.parent; 
    } 
    set {
      this.value.parent = value;
    }
  }

  public void AddBefore(T node) {
    value.AddBefore(node);
  }

  public void AddAfter(T node) {
    value.AddAfter(node);
  }
}
