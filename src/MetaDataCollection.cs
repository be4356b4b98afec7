/*
 * Gives indexed, read-only access to a native array of fixed-stride metadata records without
 * copying it up front. It stores only the start address, the record size and the count. Each index
 * read computes the record address and copies fields into a fresh MetaData with Marshal reads. The
 * record size decides which fields are read, so shorter records leave later fields at their
 * defaults. The enumerator walks indices 0 to Length - 1 through the indexer.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZendaDex.Api
{
    public class MetaDataCollection : IEnumerable
    {
        /// <summary>
        /// Points into native memory, which this collection never copies or frees.
        /// </summary>
        private IntPtr mStartAddress = IntPtr.Zero;
        private int mSizeOfMetaData;
        private int mNumberOfMetaData;

        public MetaData this[int aIndex] => GetMetaData(aIndex);
        public int Length => mNumberOfMetaData;

        /// <summary>
        /// The arguments are stored as given; they are checked only when an item is read.
        /// </summary>
        internal MetaDataCollection(IntPtr aStartAddress, int aSizeOfMetaData, int aNumberOfMetaData)
        {
            mStartAddress = aStartAddress;
            mSizeOfMetaData = aSizeOfMetaData;
            mNumberOfMetaData = aNumberOfMetaData;
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public MetaDataCollection.MetaDataEnum GetEnumerator() => new MetaDataEnum(this);

        #endregion

        private MetaData GetMetaData(int aIndex)
        {
            // A zero address or a zero record size makes every read fail, even when the count is
            // positive.
            if (IntPtr.Zero == mStartAddress || 0 == mSizeOfMetaData)
                throw new InvalidOperationException();

            if (0 > aIndex || aIndex >= mNumberOfMetaData)
                throw new IndexOutOfRangeException();

            // For example, with a record size of 0x44 (68), index 3 starts at the start address
            // plus 204.
            IntPtr lMetaDataAddress = IntPtr.Add(mStartAddress, mSizeOfMetaData * aIndex);

            MetaData lMetaData = new MetaData();

            // Set all MetaData fields which are present in the MetaDataCollection
            if (0x3C <= mSizeOfMetaData)
            {
                // Signed reads cast to unsigned keep the same bits; only the two step counts stay
                // signed.
                lMetaData.StartTriggerNb = (UInt32)Marshal.ReadInt32(lMetaDataAddress, 0x00);
                lMetaData.DataTriggerNb = (UInt32)Marshal.ReadInt32(lMetaDataAddress, 0x04);
                lMetaData.ProfileNb = (UInt32)Marshal.ReadInt32(lMetaDataAddress, 0x08);
                lMetaData.TimeStamp = (UInt64)Marshal.ReadInt64(lMetaDataAddress, 0x10);
                lMetaData.TimeStampSequence = (UInt64)Marshal.ReadInt64(lMetaDataAddress, 0x18);
                lMetaData.Input_0_State = (UInt32)Marshal.ReadInt32(lMetaDataAddress, 0x20);
                lMetaData.Input_1_State = (UInt32)Marshal.ReadInt32(lMetaDataAddress, 0x24);
                lMetaData.QuadStepCountFiltered = Marshal.ReadInt32(lMetaDataAddress, 0x28);
                lMetaData.QuadStepCountRaw = Marshal.ReadInt32(lMetaDataAddress, 0x2C);
                lMetaData.TriggerOverflow = (UInt32)Marshal.ReadInt32(lMetaDataAddress, 0x30);
                lMetaData.OutputStatus = (UInt32)Marshal.ReadInt32(lMetaDataAddress, 0x34);
                lMetaData.DataTriggerOverflowCnt = (UInt32)Marshal.ReadInt32(lMetaDataAddress, 0x38);
            }
            // 0x44 bytes reach the end of ExposureTime at 0x40; a record of 0x3C bytes leaves it
            // at its default.
            if (0x44 <= mSizeOfMetaData)
            {
                lMetaData.ExposureTime = (UInt32)Marshal.ReadInt32(lMetaDataAddress, 0x40);
            }


            return lMetaData;
        }

        public class MetaDataEnum : IEnumerator
        {
            public MetaDataCollection mCollection;
            private int mPosition = -1;

            #region IEnumerator Members

            public MetaDataEnum(MetaDataCollection aCollection) { mCollection = aCollection; }

            /// <summary>
            /// Move index to next element
            /// </summary>
            /// <returns>True => Successful, False => End reached</returns>
            public bool MoveNext()
            {
                mPosition++;
                // For example, with a Length of 3, the call returns true for positions 0, 1 and 2
                // and false at 3.
                return mCollection.Length > mPosition;
            }

            /// <summary>
            /// Re-initialze index to start position
            /// </summary>
            public void Reset() =>  mPosition = -1;

            /// <summary>
            /// Unlike the typed Current, this passes indexer exceptions through unchanged.
            /// </summary>
            object IEnumerator.Current => mCollection[mPosition];

            public MetaData Current
            {
                get
                {
                    // Reading before the first or past the last element raises
                    // InvalidOperationException, as IEnumerator.Current requires.
                    try { return mCollection[mPosition]; }
                    catch (IndexOutOfRangeException) { throw new InvalidOperationException(); }
                }
            }

            #endregion
        }

    }
}
