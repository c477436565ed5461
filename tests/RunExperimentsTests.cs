using System;
using System.IO;
using Xunit;

namespace RunExperiments.Tests
{
    public class RunExperimentsTests
    {
        /// <summary>
        /// Runs Experiment1 of the sample model from its folder, as the program does, and reads what it prints.
        /// </summary>
        [Fact]
        public void RunExperimentPrintsErrorsAndEachScenarioValue()
        {
            string text = Run(AppDomain.CurrentDomain.BaseDirectory);
            Assert.Contains("Negative time, ObjectName = Server1, ObjectType = Server, PropertyName = ProcessingTime, PropertyValue = -2", text);
            Assert.Matches(@"End scenario\(Base\) .* return value: 5\r\n", text);
            Assert.Matches(@"End scenario\(NoTimes\) .* return value: 12\r\n", text);
            Assert.DoesNotContain("End scenario(NoValues)", text);
            Assert.Matches(@"End run: Base .* return value: 5\r\n", text);
            Assert.EndsWith("End!!!" + Environment.NewLine, text);
        }

        /// <summary>
        /// Where the first scenario has no value for the first response, the run's end prints none.
        /// </summary>
        [Fact]
        public void RunCompletedPrintsNoValueTheFirstScenarioLacks()
        {
            string folder = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NoFirstValue")).FullName;
            File.WriteAllText(Path.Combine(folder, "SimulationModel.spfx"), "<Project><Model Name='Model'><Experiment Name='Experiment1'>" +
                "<Response Name='A'/><Response Name='B'/><Scenario Name='S'><Replication B='11'/></Scenario></Experiment></Model></Project>");
            string text = Run(folder);
            Assert.Contains("End scenario(S)", text);
            Assert.DoesNotContain("End run:", text);
        }

        /// <summary>
        /// Runs the program in the folder; returns what it prints.
        /// </summary>
        private static string Run(string folder)
        {
            Directory.SetCurrentDirectory(folder);
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                new RunExperiments().RunExperiment();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
