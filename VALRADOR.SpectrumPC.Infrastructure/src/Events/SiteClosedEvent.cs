/*
 * Prism event whose payload is a Site from the data library.
 */
using Microsoft.Practices.Prism.Events;
using VALRADOR.Data;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class SiteClosedEvent : CompositePresentationEvent<Site>
    {
    }
}
