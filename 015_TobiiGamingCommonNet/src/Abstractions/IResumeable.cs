/*
 * Contract for resuming an object and reading when it last resumed.
 */
using System;

namespace Tobii.Gaming.Common.Net.Abstractions
{
    public interface IResumeable
    {
        DateTime? TimeOfLastResume { get; }

        void Resume();
    }
}
