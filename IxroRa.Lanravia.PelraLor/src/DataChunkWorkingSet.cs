/*
 * Holds one chunk's cells as two code lists: StringCodes has one entry per cell, and NumberCodes
 * has the same plus one extra entry after each integer cell. AddCodeIndex and AddIntValue write
 * cells at the running cell count. Trim drops unused trailing slots. Reset reuses the lists for
 * the next chunk. Init must run first, because a default struct has null lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;

namespace IxroRa.Lanravia.PelraLor
{

    public struct DataChunkWorkingSet
    {
        private int _chunkCellCount;
        public ulong CurrentWorkingFieldsTotalCharCount;
        public RepeatedField<int> StringCodes;
        public RepeatedField<long> NumberCodes;
        private int _codeCount;
        private int _numberCodeShift;
        public List<string> CurrentWorkingFields;

        public void Init(int chunkCellCount)
        {
            _chunkCellCount = chunkCellCount;

            StringCodes = new RepeatedField<int>();
            StringCodes.AddRange(Enumerable.Repeat(-1, chunkCellCount));

            NumberCodes = new RepeatedField<long>();
            NumberCodes.AddRange(Enumerable.Repeat(-1L, chunkCellCount));

            CurrentWorkingFields = new List<string>(chunkCellCount);
        }

        /// <summary>
        /// Removes the extra integer entries first so both lists align again. It then pads both
        /// lists with -1 or trims them from the end to reach the new size, and restarts the cell
        /// count.
        /// </summary>
        public void Reset(int newChunkCellCount)
        {
            ResetNumberCodeShift();

            if (_chunkCellCount != newChunkCellCount)
            {
                var difference = newChunkCellCount - _chunkCellCount;

                if (difference > 0)
                {
                    StringCodes.AddRange(Enumerable.Repeat(-1, difference));
                    NumberCodes.AddRange(Enumerable.Repeat(-1L, difference));
                }
                else if (difference < 0)
                {
                    var trimCount = Math.Abs(difference);
                    TrimCodes(trimCount, true);
                }
                _chunkCellCount = newChunkCellCount;
            }

            _codeCount = 0;
            CurrentWorkingFields.Clear();
        }

        /// <summary>
        /// Drops NumberCodes entries beyond the StringCodes length. These are the extra slots that
        /// integer values added, so removing them makes the two lists line up one to one again.
        /// </summary>
        private void ResetNumberCodeShift()
        {
            while (NumberCodes.Count > StringCodes.Count)
            {
                NumberCodes.RemoveAt(NumberCodes.Count - 1);
            }

            _numberCodeShift = 0;
        }

        /// <summary>
        /// Removes trailing slots that were not written since the last Reset, so both lists end at
        /// the last added cell.
        /// </summary>
        public void Trim()
        {
            if (StringCodes.Count > _codeCount)
            {
                TrimCodes(StringCodes.Count - _codeCount);
                _chunkCellCount = _codeCount;
            }
        }

        /// <summary>
        /// With resetShift the lists are aligned, so the same index is removed from both. Otherwise
        /// the matching NumberCodes entry sits shift places later.
        /// </summary>
        private void TrimCodes(int trimCount, bool resetShift = false)
        {
            while (trimCount > 0)
            {
                var index = StringCodes.Count - 1;
                StringCodes.RemoveAt(index);

                if (resetShift)
                {
                    NumberCodes.RemoveAt(index);
                }
                else
                {
                    if (NumberCodes.Count > index + _numberCodeShift)
                    {
                        NumberCodes.RemoveAt(index + _numberCodeShift);
                    }
                }

                trimCount--;
            }
        }

        /// <summary>
        /// Overwrites the prefilled slot at the current cell count when one exists, and appends
        /// otherwise. The NumberCodes position is offset by the count of integer values stored so
        /// far.
        /// </summary>
        public void AddCodeIndex(int stringIndex, long numberIndex)
        {
            if (_codeCount < StringCodes.Count)
            {
                StringCodes[_codeCount] = stringIndex;
                if (_codeCount + _numberCodeShift < NumberCodes.Count)
                {
                    NumberCodes[_codeCount + _numberCodeShift] = numberIndex;
                }
                else
                {
                    NumberCodes.Add(numberIndex);
                }
            }
            else
            {
                StringCodes.Add(stringIndex);
                NumberCodes.Add(numberIndex);
            }

            _codeCount++;
        }

        /// <summary>
        /// Writes a -1/-2 marker cell, then puts the value in the next NumberCodes slot. For
        /// example, from empty, AddIntValue(7) gives StringCodes[0]=-1, NumberCodes[0]=-2 and
        /// NumberCodes[1]=7. A following AddCodeIndex(3,5) then writes NumberCodes[2]=5.
        /// </summary>
        public void AddIntValue(long value)
        {
            AddCodeIndex(-1, -2L);

            if (_codeCount + _numberCodeShift < NumberCodes.Count)
            {
                NumberCodes[_codeCount + _numberCodeShift] = value;
            }
            else
            {
                NumberCodes.Add(value);
            }
            _numberCodeShift++;
        }
    }

}
