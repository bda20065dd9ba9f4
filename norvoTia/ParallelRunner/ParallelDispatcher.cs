/*
 * Runs every IParallel job by splitting the list into at most eight contiguous batches. The
 * batches run concurrently on up to min(processors, 8) threads, and each batch runs its own jobs
 * in order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using norvoTia.Professional;
using System;
using ParallelWork;

namespace ParallelRunner
{
    class ParallelDispatcher
    {
        public static void RunInBatches(List<IParallel> parallelScripts)
        {
            int taskCount = 8;
            // With 20 jobs, taskLength is 20/8+1 = 3, so a new batch starts at indexes 0, 3, …,
            // 18, giving seven batches. An empty list makes no batches, and nothing runs.
            int taskLength = (parallelScripts.Count / taskCount) + 1;
            int index = 0;
            List<ParallelBatch> batches = new List<ParallelBatch>();
            ParallelBatch excuter = null;
            for (int i = 0; i < parallelScripts.Count; i++)
            {
                if (index % taskLength == 0)
                {
                    excuter = new ParallelBatch();
                    batches.Add(excuter);
                }
                excuter.Jobs.Add(parallelScripts[i]);
                index++;
            }

            int scriptCount = Math.Min(Environment.ProcessorCount, 8);
            var opt = new ParallelOptions()
            {
                MaxDegreeOfParallelism = scriptCount,
            };
            Parallel.For(0, batches.Count, opt, i=> batches[i].RunItems());
        }
    }
}
