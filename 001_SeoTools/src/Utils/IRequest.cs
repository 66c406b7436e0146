using System;

namespace SeoTools.Utils
{
    /// <summary>
    ///     Interface class to describe all async request the program can carry.
    ///     Remember to send the data to the callback when the request finishes.
    /// </summary>
    public interface IRequest
    {
        /// <summary>
        /// Subscribe to Finished before calling Run, or a fast completion may be missed.
        /// </summary>
        void Run();

        /// <summary>
        ///     What to do when the request is finished
        /// </summary>
        event EventHandler Finished;
    }
}
