/*
 * Prism event and payload that carry a sequence of file names together with an error list that
 * handlers extend through AddError.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    public class FileOpenEvent : CompositePresentationEvent<FileOpenEventArgs>
    {
    }

    public class FileOpenEventArgs
    {
        private readonly IEnumerable<string> fileNames;
        public IEnumerable<string> FileNames
        {
            get { return this.fileNames; }
        }

        public IEnumerable<FileNoticationMessage> Errors
        {
            get
            {
                return this.errors;
            }
        }

        /// <summary>
        /// Starts empty. AddError appends to the end, so Errors yields messages in the order they
        /// were added. The names sequence is stored as passed, not copied.
        /// </summary>
        private LinkedList<FileNoticationMessage> errors = new LinkedList<FileNoticationMessage>();
        public FileOpenEventArgs(IEnumerable<string> fileNames)
        {
            this.fileNames = fileNames;
        }

        public void AddError(FileNoticationMessage message)
        {
            this.errors.AddLast(message);
        }
    }
}
