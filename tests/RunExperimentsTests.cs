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
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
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

            string text = output.ToString();
            Assert.Contains("Negative time, ObjectName = Server1, ObjectType = Server, PropertyName = ProcessingTime, PropertyValue = -2", text);
            Assert.Matches(@"End scenario\(Base\) .* return value: 5\r\n", text);
            Assert.Matches(@"End scenario\(NoTimes\) .* return value: 12\r\n", text);
            Assert.DoesNotContain("End scenario(NoValues)", text);
            Assert.Matches(@"End run: Base .* return value: 5\r\n", text);
            Assert.EndsWith("End!!!" + Environment.NewLine, text);
        }
    }
}
