using System.Collections;

namespace Dravelin.Galactica.Server
{
    internal static class Utility
    {
        /// <summary>
        /// An id that none of the enumerated server objects has: one past the largest.
        /// </summary>
        public static int GenerateId(IEnumerator serverObjects)
        {
            int id = 0;
            while (serverObjects.MoveNext())
            {
                int current = ((IServerObj)serverObjects.Current).ID;
                if (current > id)
                    id = current;
            }
            return id + 1;
        }
    }
}
