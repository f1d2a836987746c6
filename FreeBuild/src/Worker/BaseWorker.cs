/*
 * Typed base for workers: it fixes a worker's input and output context types, creates the output
 * context up front and wraps Execute with start and end logging. Run stores the shared
 * GlobalContext and casts the incoming context; subclasses then read Input and fill Output inside
 * Execute. The logging helpers indent messages by three spaces under the Start and End lines.
 */
using System;
using System.ComponentModel;
using FreeBuild.Context;
using FreeBuild.Log;

namespace FreeBuild.Worker
{
    public abstract class BaseWorker<InputContextType, OutputContextType> : IWorker
        where InputContextType : IContext, new()
        where OutputContextType : IContext, new()
    {
        protected GlobalContext m_Global;
        protected string m_WorkerName;

        [Browsable(false)]
        public OutputContextType Output
        {
            get { return (OutputContextType)m_Output; }
        }

        [Browsable(false)]
        public InputContextType Input
        {
            get { return (InputContextType)m_Input; }
        }

        public BaseWorker()
        {
            // The new() constraint allows the output to be created once per worker, and every run
            // fills this same object.
            m_Output                = new OutputContextType();
            m_WorkerName            = "UNKNOWN";
        }

        public override bool Run(GlobalContext _global, IContext _input)
        {
            m_Global                = _global;
            // A null input, as the root receives, casts to null. A context of another type throws
            // InvalidCastException, which TreeRunner logs as a node failure.
            m_Input                 = (InputContextType)_input;

            Logger.Info(string.Format("Start {0}", m_WorkerName));
            // The End line is logged on both success and failure, and Execute's result becomes
            // Run's result.
            if ( !Execute() )
            {
                Logger.Info(string.Format("End {0}", m_WorkerName));
                return false;
            }
            Logger.Info(string.Format("End {0}", m_WorkerName));

            return true;
        }

        public override Type GetInputContextType()
        {
            return typeof(InputContextType);
        }

        public override Type GetOutputContextType()
        {
            return typeof(OutputContextType);
        }

        [Browsable(false)]
        public override string WorkerName
        {
            get { return m_WorkerName; }
        }

        public abstract bool Execute();

        protected void Info(string _msg)
        {
            // Three leading spaces set worker messages under the worker's Start line.
            Logger.Info(string.Format("   {0}", _msg));
        }

        protected void Warn(string _msg)
        {
            Logger.Warn(string.Format("   {0}", _msg));
        }

        protected void Error(string _msg)
        {
            Logger.Error(string.Format("   {0}", _msg));
        }
    }
}
