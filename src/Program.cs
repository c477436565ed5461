/*
 * Entry point: creates one RunExperiments object and runs its experiment once.
 */
using System;

namespace RunExperiments
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            RunExperiments r = new RunExperiments();
            r.RunExperiment();
        }
    }
}
