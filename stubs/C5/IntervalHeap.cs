// Stand-in (not the real library): the C5 collections' IntervalHeap, here a binary max-heap with the members the game calls.
using System;
using System.Collections.Generic;

namespace C5
{
	public class IntervalHeap<T>
	{
		readonly List<T> mItems = new List<T>();
		readonly IComparer<T> mComparer = Comparer<T>.Default;

		public int Count { get { return mItems.Count; } }

		public bool Add(T item)
		{
			mItems.Add(item);
			int i = mItems.Count - 1;
			while (i > 0)
			{
				int parent = (i - 1) / 2;
				if (mComparer.Compare(mItems[i], mItems[parent]) <= 0) break;
				Swap(i, parent);
				i = parent;
			}
			return true;
		}

		public T FindMax()
		{
			// An empty heap throws InvalidOperationException in this stub, where C5 throws its own
			// NoSuchItemException.
			if (mItems.Count == 0) throw new InvalidOperationException("Heap is empty");
			return mItems[0];
		}

		public T DeleteMax()
		{
			T max = FindMax();
			int last = mItems.Count - 1;
			mItems[0] = mItems[last];
			mItems.RemoveAt(last);
			for (int i = 0; ;)
			{
				int largest = i, left = 2 * i + 1, right = left + 1;
				if (left < mItems.Count && mComparer.Compare(mItems[left], mItems[largest]) > 0) largest = left;
				if (right < mItems.Count && mComparer.Compare(mItems[right], mItems[largest]) > 0) largest = right;
				if (largest == i) break;
				Swap(i, largest);
				i = largest;
			}
			return max;
		}

		void Swap(int a, int b) { T t = mItems[a]; mItems[a] = mItems[b]; mItems[b] = t; }
	}
}
