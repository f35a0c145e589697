using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Utility
{
    /// <summary>
    /// Holds onto a bunch of memory. Used for debugging lowend devices.
    /// </summary>
    public class MemoryHog : MonoBehaviour
    {
        public int SizeInMb;

        private List<object> allocations;

        void Awake()
        {
            // 1024 arrays of 1024 bytes each make one megabyte, so SizeInMb counts whole
            // megabytes.
            const int byteSize = 1024;
            allocations = new List<object>();
            for (int i = 0; i < SizeInMb * 1024; ++i)
            {
                allocations.Add(new Byte[byteSize]);
            }
        }
    }
}
