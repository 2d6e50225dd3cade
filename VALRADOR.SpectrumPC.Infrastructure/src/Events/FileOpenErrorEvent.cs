/*
 * Prism event reusing the file-open payload, with its file names and error list.
 */
using Microsoft.Practices.Prism.Events;
namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class FileOpenErrorEvent : CompositePresentationEvent<FileOpenEventArgs>
    {
    }
}
