/*
 * Prism publish/subscribe event whose payload is a Site object.
 */
using Microsoft.Practices.Prism.Events;
using VALRADOR.Data;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
	public class SiteLoadedEvent : CompositePresentationEvent<Site>
	{
	}
}
