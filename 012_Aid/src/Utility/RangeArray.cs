/*
 * Maintains a list of ranges sorted by Low with no overlaps, merging each added range into the
 * entries it touches. Add and FillGap edit stored Range objects in place. Both collect the indexes
 * of absorbed entries in the shared RemovingRangeIndexList, cleared at the start of each, and
 * RemoveRangeFrom then deletes them. FillGap also joins neighbours whose gap is no more than a
 * threshold.
 */
using System.Collections.Generic;
using System.Text;

namespace Aid.Utility
{
    public class RangeArray
    {
        public List<Range> RangeList { get; } = new List<Range>();

        private List<int> RemovingRangeIndexList { get; } = new List<int>();

        public RangeArray()
        {
        }

        public void Clear()
        {
            this.RangeList.Clear();
        }

        /// <summary>
        /// Relies on RangeList already being sorted and disjoint. The passed Range object itself
        /// may be stored, and later merges then change it.
        /// </summary>
        public void Add(Range range)
        {
            if (range == null)
                throw new System.ArgumentException();

            if (this.RangeList.Count == 0)
            {
                this.RangeList.Add(range);
                return;
            }

            bool combined = false;
            Range addedRange = null;

            this.RemovingRangeIndexList.Clear();

            for (int index = 0; index < this.RangeList.Count; ++index)
            {
                Range row = this.RangeList[index];

                bool isLastRange = (index == this.RangeList.Count - 1);

                if (combined == false)
                {
                    // The new range starts before this row. If its High equals row.Low, the two
                    // touch, and they merge rather than the new range being inserted.
                    if (range.Low < row.Low)
                    {
                        if (range.High < row.Low)
                        {
                            this.RangeList.Insert(index, range);
                            break;
                        }
                        else
                        {
                            row.Low = range.Low;

                            if (row.High > range.High)
                                break;

                            row.High = range.High;

                            if (isLastRange)
                                break;

                            // Once this row has absorbed the new range, later rows are checked
                            // only to see whether its grown High swallows or reaches them.
                            combined = true;
                            addedRange = row;
                            continue;
                        }
                    }
                    else if (row.Low <= range.Low && range.Low <= row.High)
                    {
                        if (range.High <= row.High)
                            break;
                        else
                        {
                            row.High = range.High;

                            if (isLastRange)
                                break;

                            combined = true;
                            addedRange = row;
                            continue;
                        }
                    }
                    else
                    {
                        // The new range starts after this row; it is appended only when no later
                        // row remains.
                        if (isLastRange)
                        {
                            this.RangeList.Add(range);
                            break;
                        }

                        continue;
                    }
                }
                else
                {
                    // Example: with (0,1), (3,4), (6,7), adding (2,6.5) grows (3,4) to (2,6.5).
                    // Then (6,7) is reached, High becomes 7 and index 2 is removed, leaving (0,1),
                    // (2,7).
                    if (addedRange.High < row.Low)
                        break;
                    else if (row.Low <= addedRange.High && addedRange.High <= row.High)
                    {
                        addedRange.High = row.High;
                        this.RemovingRangeIndexList.Add(index);
                        break;
                    }
                    else
                    {
                        this.RemovingRangeIndexList.Add(index);

                        if (isLastRange)
                            break;

                        continue;
                    }
                }
            }

            this.RemoveRangeFrom(this.RemovingRangeIndexList);
        }

        public void FillGap(double gapThreshold)
        {
            if (this.RangeList.Count < 2)
                return;

            this.RemovingRangeIndexList.Clear();

            Range range1 = this.RangeList[0];

            for (int index = 0; index < this.RangeList.Count - 1; ++index)
            {
                Range range2 = this.RangeList[index + 1];

                // Example with threshold 1: for (0,1), (1.5,2), (5,6), the gap of 0.5 joins the
                // first two into (0,2). The gap of 3 to (5,6) then starts a new run.
                if (range2.Low - range1.High > gapThreshold)
                {
                    range1 = range2;
                    continue;
                }

                range1.High = range2.High;
                this.RemovingRangeIndexList.Add(index + 1);
            }

            this.RemoveRangeFrom(this.RemovingRangeIndexList);
        }

        /// <summary>
        /// Deletes from the last collected index to the first. Indexes are collected in ascending
        /// order, so deleting backwards keeps the remaining ones pointing at the right entries.
        /// </summary>
        private void RemoveRangeFrom(List<int> indexList)
        {
            for (int index = 0; index < indexList.Count; ++index)
            {
                int rangeIndex = indexList[indexList.Count - 1 - index];
                this.RangeList.RemoveAt(rangeIndex);
            }
        }

        public override string ToString()
        {
            System.Text.StringBuilder sbuf = new System.Text.StringBuilder();
            sbuf.Append("RangeArray : ");

            for (int index = 0; index < this.RangeList.Count; ++index)
            {
                Range range = this.RangeList[index];
                // Endpoints are printed with three decimals.
                sbuf.Append(string.Format("({0:0.000} - {1:0.000}) ", range.Low, range.High));
            }

            return sbuf.ToString();
        }
    }
}
