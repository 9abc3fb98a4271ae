/*
 * Keeps a list of acquired items, duplicates included, and snapshots it for checkpoints.
 * OnCheckPointSave copies the live list into mCheckPointData. OnCheckPointRestore replaces the
 * live list with that copy, but only once a save has taken place.
 */
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class InventoryManager : UnityEngine.MonoBehaviour, ICheckPointSupport
{
	/// <summary>
	/// Store items a player can collect outside of collectibles here and be sure to update the OnCheckPointSave and
	/// OnCheckPointRestore methods using mAcquiredList 
	/// </summary>
	public enum Item
	{
		kNone,
		kGateKey,
		kGateKeyC2R3,
		kHammerKey1C5R1,
		kHammerKey2C5R1,
	};

	private List<Item> acquiredList = new List<Item>();

	private CheckPointData mCheckPointData = new CheckPointData();

	private class CheckPointData
	{
		public bool mSaved;
		public List<Item> mAcquiredList = new List<Item>();
	}

	public void Acquire(Item item)
	{
		acquiredList.Add(item);
	}

	public bool IsAcquired(Item item, bool removeItem = false)
	{
		if (acquiredList.IndexOf(item) != -1)
		{
			if(removeItem)
			{
				// Remove drops only the first match, so an item acquired twice is still held after
				// one removal.
				acquiredList.Remove(item);
			}
			return true;
		}

		return false;
	}

	public int GetNumItemsInInventory()
	{
		return acquiredList.Count;
	}

	public int GetItemAtIndex(int index)
	{
		if(index < 0 || index >= acquiredList.Count)
		{
			Debug.Log("Invalid Item Index");
			// Returns -1 for an index outside the list. Valid results are the enum's integer
			// values, with kNone being 0.
			return -1;
		}

		return (int)acquiredList[index];
	}

	public void OnCheckPointRestore()
	{
		if(mCheckPointData.mSaved)
		{
			acquiredList.Clear();
			acquiredList.AddRange(mCheckPointData.mAcquiredList);
		}
	}

	public void OnCheckPointSave()
	{
		mCheckPointData.mSaved = true;
		mCheckPointData.mAcquiredList.Clear();
		mCheckPointData.mAcquiredList.AddRange(acquiredList);
	}
}
