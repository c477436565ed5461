using System;
using System.IO;
using SimioAPI;

namespace RunExperiments
{
    /// <summary>
    /// Loads SimulationModel.spfx from the current working directory, prints the model's errors,
    /// then runs Experiment1 and reports results through experiment events.
    /// </summary>
    public class RunExperiments
    {
        private ISimioProject _simioProject = null;
        private IModel _model = null;
        private IExperiment _experiment = null;
        private int count_for_response_avg = 0;

        /// <summary>
        /// Create an instance of the Simio API, open an existing Simio project, set up the experiment run and clean up.
        /// </summary>
        public void RunExperiment()
        {
            string projectDirectory; 
            string[] errors;
            try
            {
                // The extensions path should be set so that the API can find custom steps.
                projectDirectory = Directory.GetCurrentDirectory();
                
                // In case of install the custom addin
                Console.WriteLine(projectDirectory);
                // Points extension lookup at the working directory, so custom steps or add-ins
                // must sit beside the project file.
                SimioProjectFactory.SetExtensionsPath(projectDirectory);

                // Open the model.  This is done just like other Simio projects are opened.
                _simioProject = SimioProjectFactory.LoadProject(projectDirectory + "\\SimulationModel.spfx", out errors);

                // Throws into the catch below if the project has no model named "Model".
                _model = _simioProject.Models["Model"];

                // Errors are only printed; the experiment still runs even if any are listed.
                foreach (IError err in _model.Errors)
                {
                    Console.WriteLine(string.Format("{0}, ObjectName = {1}, ObjectType = {2}, PropertyName = {3}, PropertyValue = {4}", err.ErrorText, err.ObjectName, err.ObjectType, err.PropertyName, err.PropertyValue));
                }

                // Get the experiment
                _experiment = _model.Experiments["Experiment1"];

                // Register for events of interest.
                _experiment.ReplicationEnded += new EventHandler<ReplicationEndedEventArgs>(experiment_ReplicationEnded);
                // Each scenario reports only its first response that returns a value.
                _experiment.ScenarioEnded += new EventHandler<ScenarioEndedEventArgs>(experiment_ScenarioEnded);
                _experiment.RunCompleted += new EventHandler<RunCompletedEventArgs>(experiment_RunCompleted);

                Console.WriteLine("Start!!!\r\n");
                Console.WriteLine("Start run: " + System.DateTime.Now.ToString() + " " + "\r\n");
                
                // Shared with the event handlers: summed per scenario, then overwritten with 1
                // when the run completes.
                _expReturnValue = 0;

                // Set the run controls and run the experiment.
                _experiment.Reset();
                // Runs synchronously; the ended and completed handlers fire before this call
                // returns, so "End!!!" prints last.
                _experiment.Run();

                Console.WriteLine("End!!!");
            }
            catch (Exception ex)
            {
                // Any load, lookup or run failure is shown in a message box instead of on the
                // console.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Handle the experiment replication ended event.
        /// </summary>
        private void experiment_ReplicationEnded(object sender, ReplicationEndedEventArgs e)
        {
            IExperiment experiment = (IExperiment)sender;

            // We have the following available to us:
            // experiment.CurrentReplicationNumber
            // experiment.CurrentReplicationSeed
        }

        /// <summary>
        /// Handle the experiment run completed event.
        /// </summary>
        private void experiment_RunCompleted(object sender, RunCompletedEventArgs e)
        {
            _expReturnValue = 1;
            // Reports only the first scenario and first response; throws if the experiment defines
            // neither.
            IScenario scenario = _experiment.Scenarios[0];
            IExperimentResponse response = _experiment.Responses[0];
            if (scenario.GetResponseValue(response, out responseValue))
            {
                Console.WriteLine("End run: " + scenario.Name + " " + System.DateTime.Now.ToString() + " return value: " + responseValue.ToString() + "\r\n");
            }
        }


        /// <summary>
        /// Handle the experiment scenario ended event.  We can get the scenario result at this point.
        /// </summary>
        private void experiment_ScenarioEnded(object sender, ScenarioEndedEventArgs e)
        {
            IExperiment experiment = (IExperiment)sender;
            foreach (IExperimentResponse response in experiment.Responses)
            {
                // The loop stops at the first response with a value; scenarios without one add
                // nothing to the sum or count.
                if (e.Scenario.GetResponseValue(response, out responseValue)) {
                    count_for_response_avg++;
                    _expReturnValue = _expReturnValue + responseValue;
                    Console.WriteLine("End scenario(" + e.Scenario.Name + ") " + System.DateTime.Now.ToString() + " return value: " + responseValue.ToString() + "\r\n");
                    break;
                }
            }

        }



        /// <summary>
        /// Static, so the sum and last value are shared by every instance.
        /// </summary>
        private static double _expReturnValue = 0;
        private static double responseValue = 0;
    }
}
