/*
 * Prism event with an untyped object payload.
 */
using Microsoft.Practices.Prism.Events;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class ShellLoaded : CompositePresentationEvent<object>
    {

    }
}
