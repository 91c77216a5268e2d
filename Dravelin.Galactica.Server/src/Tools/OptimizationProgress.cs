using System;

namespace Dravelin.Galactica.Server.Tools
{
    /// <summary>
    /// The stage of a tool's run and how far it got in it, in percent.
    /// </summary>
    [Serializable]
    public class OptimizationProgress : IProgress
    {
        private int operationId;
        private int totalIndication;
        private int currentIndication;
        private string operationDescription;
        private bool isFinished;

        public OptimizationProgress(int operationId, int totalIndication, int currentIndication, string operationDescription)
        {
            this.operationId = operationId;
            this.totalIndication = totalIndication;
            this.currentIndication = currentIndication;
            this.operationDescription = operationDescription;
        }

        public int OperationID
        {
            get { return operationId; }
            set { operationId = value; }
        }

        public string OperationDecription
        {
            get { return operationDescription; }
            set { operationDescription = value; }
        }

        public int TotalIndication
        {
            get { return totalIndication; }
            set { totalIndication = value; }
        }

        public int CurrentIndication
        {
            get { return currentIndication; }
            set { currentIndication = value; }
        }

        public bool IsFinished
        {
            get { return isFinished; }
            set { isFinished = value; }
        }
    }
}
