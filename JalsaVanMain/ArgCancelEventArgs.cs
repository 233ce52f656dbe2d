/*
 * Wraps one value of any type as event data and defines a handler delegate that receives that
 * wrapper.
 */
using System;

namespace JalsaVanMain
{
    public delegate void ArgCancelEventHandler<T>(ArgCancelEventArgs<T> e);

    /// <summary>
    /// 携带一个参数的事件参数
    /// </summary>
    public class ArgCancelEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Set only by the constructor, so handlers can read the value but not replace it.
        /// </summary>
        public T Arg { get; private set; }

        public ArgCancelEventArgs(T arg)
        {
            Arg = arg;
        }
    }
}
