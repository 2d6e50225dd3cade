/*
 * Prism event whose payload carries a Cancel flag that subscribers can set on the shared args
 * object.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class ApplicationExitEvent : CompositePresentationEvent<ApplicationExitEventArgs>
    {

    }

    public class ApplicationExitEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
