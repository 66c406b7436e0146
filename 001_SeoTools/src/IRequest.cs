using System;

namespace SeoTools
{
    /// <summary>
    /// Completion is signalled through Finished, not through a return value of Run.
    /// </summary>
    public interface IRequest 
    {
        event EventHandler Finished;

        void Run();
    }
}
