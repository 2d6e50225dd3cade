/*
 * Named group of file extensions, built from one extension or a sequence, which is copied into a
 * new list at construction.
 */
using System;
using System.Collections.Generic;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
	public class FileExtensionFilter
	{
		public String Name { get; private set; }
		public List<String> Extensions { get; private set; }

		public FileExtensionFilter(String name, String extension)
		{
			Name = name;
			Extensions = new List<string>(new String[] {extension});
		}

		public FileExtensionFilter(String name, IEnumerable<String> extensions)
		{
			Name = name;
			Extensions = new List<string>(extensions);
		}
	}
}
