/*
 * Holds parameters to be written and splits them into runs of consecutive indexes, because each
 * write command carries only a start index followed by values; WriteParameters sends one command
 * per run.
 */
using System;
using System.Collections.Generic;

namespace CommunicationLayer.DalteTix
{
    public class NanoMicParameters : List<NanoMicParameter>
    {
        public NanoMicParameters()
        {

        }

        /// <summary>
        /// Split the parameter list into small lists based on their index.
        /// If there's a gap between indexes need to create another list, 
        /// because the nano-mic can only accept continuous indexes.
        /// The resulting group of lists should be sent separately to the NanoMIc.
        /// </summary>
        /// <returns>Array of lists which can be passed to Nano MIC.</returns>
        public List<NanoMicParameters> SplitIntoWritebleGroupsByIndex()
        {
            List<NanoMicParameters> groups = new List<NanoMicParameters>();

            if (this == null)
            {
                throw new NullReferenceException();
            }
            if (this.Count == 0)
            {
                return groups;
            }
            // Sorts this list in place by Index, so the caller's list is reordered.
            this.Sort();
            int index = this[0].Index;

            NanoMicParameters group = new NanoMicParameters();
            foreach (NanoMicParameter param in this)
            {
                // A gap of more than one starts a new run, so indexes 1, 2, 5, 6, 9 give {1,2},
                // {5,6} and {9}. An index equal to the previous one stays in the current run.
                if ((param.Index - index) > 1)
                {
                    groups.Add(group);
                    group = new NanoMicParameters();
                    group.Add(param);
                }
                else
                {
                    group.Add(param);
                }
                index = param.Index;
            }
            // Contains compares list references, and the current run is only ever added here, so
            // the last run is always appended.
            if (!groups.Contains(group))
            {
                groups.Add(group);
            }
            return groups;
        }
    }
}
