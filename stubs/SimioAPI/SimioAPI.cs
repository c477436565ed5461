// A plain stand-in for the simulation engine's .NET API, which can't be had here. It holds only the
// members that RunExperiments calls: it reads a project as plain XML (see README.md) and replays the
// response values that each replication records there; it simulates nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SimioAPI
{
    /// <summary>
    /// Opens projects.
    /// </summary>
    public static class SimioProjectFactory
    {
        /// <summary>
        /// The stand-in loads no add-ins, so there is nothing to look up in this folder.
        /// </summary>
        public static void SetExtensionsPath(string path)
        {
        }

        /// <summary>
        /// Reads the project file as plain XML; a missing or malformed file throws. Errors comes back empty.
        /// </summary>
        public static ISimioProject LoadProject(string path, out string[] errors)
        {
            errors = new string[0];
            return new SimioProject(XDocument.Load(path).Root);
        }
    }

    /// <summary>
    /// A loaded project.
    /// </summary>
    public interface ISimioProject
    {
        IDictionary<string, IModel> Models { get; }
    }

    /// <summary>
    /// A model, with its errors and experiments.
    /// </summary>
    public interface IModel
    {
        IList<IError> Errors { get; }
        IDictionary<string, IExperiment> Experiments { get; }
    }

    /// <summary>
    /// One error of a model.
    /// </summary>
    public interface IError
    {
        string ErrorText { get; }
        string ObjectName { get; }
        string ObjectType { get; }
        string PropertyName { get; }
        string PropertyValue { get; }
    }

    /// <summary>
    /// An experiment: its scenarios and responses, run in one synchronous call.
    /// </summary>
    public interface IExperiment
    {
        event EventHandler<ReplicationEndedEventArgs> ReplicationEnded;
        event EventHandler<ScenarioEndedEventArgs> ScenarioEnded;
        event EventHandler<RunCompletedEventArgs> RunCompleted;
        IList<IScenario> Scenarios { get; }
        IList<IExperimentResponse> Responses { get; }
        void Reset();
        void Run();
    }

    /// <summary>
    /// A scenario of an experiment.
    /// </summary>
    public interface IScenario
    {
        string Name { get; }

        /// <summary>
        /// The mean of the response over the replications run so far that record it, or false (value 0) where none does.
        /// </summary>
        bool GetResponseValue(IExperimentResponse response, out double value);
    }

    /// <summary>
    /// A response of an experiment.
    /// </summary>
    public interface IExperimentResponse
    {
    }

    /// <summary>
    /// Raised after each replication.
    /// </summary>
    public class ReplicationEndedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised after all the replications of a scenario.
    /// </summary>
    public class ScenarioEndedEventArgs : EventArgs
    {
        public ScenarioEndedEventArgs(IScenario scenario)
        {
            Scenario = scenario;
        }

        public IScenario Scenario { get; }
    }

    /// <summary>
    /// Raised after the last scenario.
    /// </summary>
    public class RunCompletedEventArgs : EventArgs
    {
    }

    internal class SimioProject : ISimioProject
    {
        public SimioProject(XElement project)
        {
            Models = project.Elements("Model").ToDictionary(m => (string)m.Attribute("Name"), m => (IModel)new Model(m));
        }

        public IDictionary<string, IModel> Models { get; }
    }

    internal class Model : IModel
    {
        public Model(XElement model)
        {
            Errors = model.Elements("Error").Select(e => (IError)new Error(e)).ToList();
            Experiments = model.Elements("Experiment").ToDictionary(e => (string)e.Attribute("Name"), e => (IExperiment)new Experiment(e));
        }

        public IList<IError> Errors { get; }
        public IDictionary<string, IExperiment> Experiments { get; }
    }

    internal class Error : IError
    {
        public Error(XElement error)
        {
            ErrorText = (string)error.Attribute("ErrorText");
            ObjectName = (string)error.Attribute("ObjectName");
            ObjectType = (string)error.Attribute("ObjectType");
            PropertyName = (string)error.Attribute("PropertyName");
            PropertyValue = (string)error.Attribute("PropertyValue");
        }

        public string ErrorText { get; }
        public string ObjectName { get; }
        public string ObjectType { get; }
        public string PropertyName { get; }
        public string PropertyValue { get; }
    }

    internal class Experiment : IExperiment
    {
        public Experiment(XElement experiment)
        {
            Responses = experiment.Elements("Response").Select(r => (IExperimentResponse)new ExperimentResponse((string)r.Attribute("Name"))).ToList();
            Scenarios = experiment.Elements("Scenario").Select(s => (IScenario)new Scenario(s)).ToList();
        }

        public event EventHandler<ReplicationEndedEventArgs> ReplicationEnded;
        public event EventHandler<ScenarioEndedEventArgs> ScenarioEnded;
        public event EventHandler<RunCompletedEventArgs> RunCompleted;
        public IList<IScenario> Scenarios { get; }
        public IList<IExperimentResponse> Responses { get; }

        public void Reset()
        {
            foreach (Scenario scenario in Scenarios)
            {
                scenario.ReplicationsRun = 0;
            }
        }

        public void Run()
        {
            foreach (Scenario scenario in Scenarios)
            {
                scenario.ReplicationsRun = 0;
                while (scenario.ReplicationsRun < scenario.Replications.Count)
                {
                    scenario.ReplicationsRun++;
                    ReplicationEnded?.Invoke(this, new ReplicationEndedEventArgs());
                }
                ScenarioEnded?.Invoke(this, new ScenarioEndedEventArgs(scenario));
            }
            RunCompleted?.Invoke(this, new RunCompletedEventArgs());
        }
    }

    internal class ExperimentResponse : IExperimentResponse
    {
        public ExperimentResponse(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    internal class Scenario : IScenario
    {
        public Scenario(XElement scenario)
        {
            Name = (string)scenario.Attribute("Name");
            Replications = scenario.Elements("Replication").ToList();
        }

        public string Name { get; }
        internal IList<XElement> Replications { get; }
        internal int ReplicationsRun { get; set; }

        public bool GetResponseValue(IExperimentResponse response, out double value)
        {
            string name = ((ExperimentResponse)response).Name;
            // Numbers are read in invariant culture; the mean of nullable values skips replications without one.
            double? mean = Replications.Take(ReplicationsRun).Select(r => (double?)r.Attribute(name)).Average();
            value = mean ?? 0;
            return mean.HasValue;
        }
    }
}
