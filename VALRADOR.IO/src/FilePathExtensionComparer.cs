/*
 * Compares file paths only by their extensions, ignoring case, so "a.TXT" and "dir/b.txt" match.
 * The hash follows the same rule, so hashed sets agree with Equals.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VALRADOR.IO {
    public class FilePathExtensionComparer : IEqualityComparer<string> {

        public bool Equals(string x, string y) {
            return Path.GetExtension(x).Equals(
                Path.GetExtension(y),
                StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(string obj) {
            string extension = Path.GetExtension(obj);
            return extension == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(extension);
        }
    }
}
