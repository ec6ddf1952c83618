/*
 * Plain holder that pairs one storage entry's type, number, direction and unlock level with the UI
 * objects drawn for it and with its StorageInfo.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanreBex
{
    public sealed class StorageDisp
    {
        public int type;
        public int number;
        public int direction;
        public int unlockLevel;

        public GameObject plate;

        public GameObject rockObj;
        public List<GameObject> countNumbers;
        public GameObject newLabel;
        public GameObject levelLabel;
        public List<GameObject> levelNumbers;


        /// <summary>
        /// Record holding this entry's counts and state. It is null when the constructor's default
        /// is used.
        /// </summary>
        public StorageInfo storageInfo;

        /// <summary>
        /// Every argument is optional, so new StorageDisp() yields zero ids and null references.
        /// </summary>
        public StorageDisp(int type = 0,
					int number = 0,
					int direction = 0,
					int unlockLevel = 0,
					GameObject plate = null,
					GameObject rockObj = null,
					List<GameObject> countNumbers = null,
					GameObject newLabel = null,
					GameObject levelLabel = null,
					List<GameObject> levelNumbers = null,
                    StorageInfo storageInfo = null
					)
		{
            this.type = type;
            this.number = number;
			this.direction = direction;
            this.unlockLevel = unlockLevel;
            this.plate = plate;
            this.rockObj = rockObj;
            this.countNumbers = countNumbers;
            this.newLabel = newLabel;
            this.levelLabel = levelLabel;
            this.levelNumbers = levelNumbers;
            this.storageInfo = storageInfo;
		}
	}
}
