using System;
using System.Collections.Generic;

namespace Dravelin.Shared.Forms.Wizard
{
    /// <summary>
    /// The steps of a wizard in their order, and the one shown. A step added with a condition is
    /// skipped while its condition is false; conditions are asked each time the wizard moves.
    /// </summary>
    public class WizardStepsManager
    {
        private readonly List<WizardStepControl> steps = new List<WizardStepControl>();
        private readonly List<Func<bool>> conditions = new List<Func<bool>>();
        private int current;

        public void AddStep(WizardStepControl step)
        {
            AddStep(step, null);
        }

        public void AddStep(WizardStepControl step, Func<bool> condition)
        {
            steps.Add(step);
            conditions.Add(condition);
        }

        /// <summary>
        /// All the steps, the skipped ones included.
        /// </summary>
        public IList<WizardStepControl> Steps
        {
            get { return steps.AsReadOnly(); }
        }

        public WizardStepControl CurrentStep
        {
            get { return steps[current]; }
        }

        public bool FirstStep
        {
            get { return Find(current, -1) < 0; }
        }

        public bool LastStep
        {
            get { return Find(current, 1) < 0; }
        }

        public void IncrementStep()
        {
            int next = Find(current, 1);
            if (next >= 0)
                current = next;
        }

        public void DecrementStep()
        {
            int previous = Find(current, -1);
            if (previous >= 0)
                current = previous;
        }

        /// <summary>
        /// Index of the nearest step in the direction that is not skipped, or -1.
        /// </summary>
        private int Find(int from, int direction)
        {
            for (int i = from + direction; i >= 0 && i < steps.Count; i += direction)
            {
                if (conditions[i] == null || conditions[i]())
                    return i;
            }
            return -1;
        }
    }
}
