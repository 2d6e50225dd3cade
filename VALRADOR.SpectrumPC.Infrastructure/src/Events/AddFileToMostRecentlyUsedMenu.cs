/*
 * Prism aggregated event whose payload is a single string.
 */
using Microsoft.Practices.Prism.Events;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class AddFileToMostRecentlyUsedMenu : CompositePresentationEvent<string>
    { }
}
