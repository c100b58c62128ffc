using System;

namespace TorteMex.Utility.Threading
{
    /// <summary>
    /// The arguments of one queued AsyncCaller invocation, read back by index in the order they
    /// were packed.
    /// </summary>
    public class AsyncInput
    {
        private object[] inputs;

        public AsyncInput(params object[] inputs)
        {
            this.inputs = inputs;
        }

        public object this[int index]
        {
            get { return inputs[index]; }
        }
    }
}
