namespace JalsaVanMain
{
    /// <summary>
    /// The handler receives only the event args and no sender.
    /// </summary>
    public delegate void ArgCancelEventHandler<T>(ArgCancelEventArgs<T> e);
}
