/*
 * Keeps a bounded back-history of views, where current counts the entries up to the one shown.
 * Entry notifies the old entry and then drops any forward entries, or the oldest entry when the
 * queue is full. Back steps one entry back and reselects it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace SearchMapScenes
{
	public class ViewQueue<T> where T : ViewQueueBase
	{
		public IntReactiveProperty current = new IntReactiveProperty();

		List<T> queues;

		int mMax;

		public ReadOnlyReactiveProperty<bool> isBackable;

		public ViewQueue( int max )
		{
			mMax = max;
			queues = new List<T>( max );
			isBackable = current.Select( a => 1 < a ).ToReadOnlyReactiveProperty();
		}

		public void Reset()
		{
			current.Value = 0;
			queues.Clear();
		}

		public T Entry( T entry ) {
			if( 0 < queues.Count ) {
				var backData = queues[ current.Value - 1 ];
				main.TryAction( backData.onUnSelect );
			}

			// Example with max 3 holding A, B, C: Entry(D) drops A, leaving B, C, D with current
			// still 3.
			if( current.Value == queues.Count ) {
				if( queues.Count == mMax ) {
					queues.RemoveAt( 0 );
				} else {
					current.Value++;
				}
				queues.Add( entry );
			} else {
				queues.RemoveRange( current.Value, queues.Count - current.Value );
				queues.Add( entry );
				current.Value++;
			}

			return entry;
		}

		public T Back()
		{
			current.Value--;
			var backData = queues[ current.Value - 1 ];
			main.TryAction( backData.onSelect );
			return backData;
		}
	}
}
