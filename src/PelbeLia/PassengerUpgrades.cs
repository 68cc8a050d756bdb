/*
 * Keeps three stowaway-size slots reachable through an integer indexer. The constructor sets each
 * slot to PlusPlusPlus, UpgradeSlot raises a slot by one but never past 2, and GetTotal and
 * GetUnlockedCount count only slots whose value is below 3.
 */
using NaughtyAttributes;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PelbeLia
{
	[System.Serializable]
	public class PassengerUpgrades
	{
		public StowawaySize slot0;
		public StowawaySize slot1;
		public StowawaySize slot2;

		public int GetTotal()
		{
			int sum = 0;
			// Each slot below 3 adds its value plus one, so slot values 0, 2 and 3 sum to 1 + 3 +
			// 0 = 4.
			if ((int)this[0] < 3)
				sum += ((int)this[0]) + 1;
			if ((int)this[1] < 3)
				sum += ((int)this[1]) + 1;
			if ((int)this[2] < 3)
				sum += ((int)this[2]) + 1;
			return sum;
		}

		/// <summary>
		/// Only indices 0 to 2 are valid. Writes to any other index are dropped, and reads log an
		/// error and return PlusPlusPlus.
		/// </summary>
		public StowawaySize this[int choice]
		{
			set
			{
				if (choice == 0)
					slot0 = value;
				if (choice == 1)
					slot1 = value;
				if (choice == 2)
					slot2 = value;
			}
			get
			{
				if (choice == 0)
					return slot0;
				else if (choice == 1)
					return slot1;
				else if (choice == 2)
					return slot2;

				Teltavex.LogError("invalid int value for passenger size");
				return StowawaySize.PlusPlusPlus;
			}
		}
		
		[Button]
		public void MaxAllPassengerSlots()
		{
		}

		#region Curr Implementation
		public PassengerUpgrades()
		{
			slot0 = StowawaySize.PlusPlusPlus;
			slot1 = StowawaySize.PlusPlusPlus;
			slot2 = StowawaySize.PlusPlusPlus;
		}

		public void UpgradeSlot(int slot)
		{
			this[slot] = (StowawaySize)Mathf.Clamp((int)this[slot] + 1, 0, 2);
		}
		public void SetSlot(int slot, StowawaySize size)
		{
			this[slot] = size;
		}

		public int GetUnlockedCount()
		{
			int count = 0;
			for (int i = 0, len = 3; i <= 2; i++)
				if ((int)this[i] < 3)
					count += 1;
			return count;
		}

		#endregion
	}
}
