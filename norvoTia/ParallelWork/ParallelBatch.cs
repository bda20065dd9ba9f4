/*
 * Holds a list of jobs and runs them one after another on the calling thread.
 */
using norvoTia.Professional;
using System.Collections.Generic;

namespace ParallelWork
{
    class ParallelBatch
    {
        public List<IParallel> Jobs = new List<IParallel>();

        public void RunItems()
        {
            for (int i = 0; i < Jobs.Count; i++)
                Jobs[i].RunParallel();
        }
    }
}
