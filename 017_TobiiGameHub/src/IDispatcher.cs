/*
 * Abstracts running an action through a dispatcher, with Invoke and BeginInvoke forms that also
 * accept arguments.
 */
using System;

namespace Tobii.GameHub
{
    public interface IDispatcher
    {
        void Invoke(Action method);
        void Invoke(Action method, params object[] args);
        void BeginInvoke(Action method, params object[] args);
    }
}
