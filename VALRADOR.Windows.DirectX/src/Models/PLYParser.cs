/*
 * Reads an ASCII PLY stream into a flat triangle list of PositionNormalVertex values, three per
 * face. ParseModel drives a line-by-line state machine kept in the instance fields. It checks the
 * magic and format lines, accepts one vertex element and one face element in either order with
 * fixed property layouts, then fills a vertex table and expands each triangle's indices into
 * copies of those vertices. nextLine feeds it, dropping comment and empty lines, and malformed
 * input is reported as FormatException.
 */
#region using
using System;
using System.IO;
using SlimDX.Direct3D9;
using VALRADOR.Windows.DirectX.Direct3D9;
using System.Globalization;
#endregion

namespace VALRADOR.Windows.DirectX.Models
{
    public class PLYParser : IModelParser
    {
        #region ParserState enum
        /// <summary>
        /// The two HEADER_*_ELEMENT states check the property lines of the element just declared;
        /// the READ_* states consume data lines.
        /// </summary>
        protected enum ParserState
        {
            BEGIN,
            READY_FOR_HEADER,
            HEADER,
            HEADER_VERTICIES_ELEMENT,
            HEADER_FACES_ELEMENT,
            READ_VERTICES_ELEMENT,
            READ_FACES_ELEMENT,
        }
        #endregion

        #region Fields
        /// <summary>
        /// Set only by the constructor and advanced by ParseModel, never reset, so one instance
        /// parses one stream; a second call resumes from whatever state the first left.
        /// </summary>
        protected PLYParser.ParserState state;
        /// <summary>
        /// Counts down the data lines still expected; the write position is the count minus this
        /// value.
        /// </summary>
        protected int                   remainingElements;
        /// <summary>
        /// -1 means the element is not declared yet, which the header checks use to require each
        /// element exactly once.
        /// </summary>
        protected int                   vertexCount;
        protected int                   faceCount;
        #endregion
        
        #region Constructors
        public PLYParser()
        {
            state                   = PLYParser.ParserState.BEGIN;
            remainingElements       = 0;
            vertexCount             = -1;
            faceCount               = -1;
        }
        #endregion

        #region nextLine
        // Reads lines, skipping comments and empty lines, and returns the next
        // one, or NULL if there are no more lines.
        protected static string nextLine(TextReader reader)
        {
            // Seeded with a value the loop skips, so at least one line is always read.
            string    line = "comment";

            // Only lines starting with "comment" or exactly empty are skipped; a line of spaces is
            // returned. A null from ReadLine ends the loop and is passed on as end of stream.
            while ((line != null) && ((line.StartsWith("comment")) || (line == "")))
            {
                line     = reader.ReadLine();
            }

            return line;
        }
        #endregion

        #region ParseModel
        public Array ParseModel(VertexFormat format, TextReader reader)
        {
            string                      line = PLYParser.nextLine(reader);

            if (format != PositionNormalVertex.Format)
            {
                throw new System.NotSupportedException("Only PositionNormal vertex formats are currently supported.");
            }

            // verticies is only the lookup table for face indices; faces receives three vertex
            // copies per triangle and is the result.
            PositionNormalVertex[]      verticies = null;
            PositionNormalVertex[]      faces     = null;

            // Each branch handles the current line and falls through to the nextLine call at the
            // bottom; a branch ending in continue leaves the same line to be handled again in its
            // new state.
            while (line != null)
            {
                if (state == PLYParser.ParserState.BEGIN)
                {
                    if (line != "ply")
                    {
                        throw new FormatException("Invalid PLY stream.");
                    }

                    state = PLYParser.ParserState.READY_FOR_HEADER;
                }
                else if (state == PLYParser.ParserState.READY_FOR_HEADER)
                {
                    if (line != "format ascii 1.0")
                    {
                        throw new FormatException("Invalid PLY stream format.");
                    }

                    state = PLYParser.ParserState.HEADER;        
                }
                else if (state == PLYParser.ParserState.HEADER)
                {
                    // ToLower makes the element keywords case-insensitive here only; later states
                    // compare case exactly.
                    if (line.ToLower().StartsWith("element vertex"))
                    {
                        string[]    parts = line.Split(new Char[] {' '});

                        try
                        {
                            // The count is the last space-separated token, so "element vertex 8"
                            // gives 8; a non-numeric token throws and is rewrapped.
                            this.vertexCount     = Int32.Parse(parts[parts.Length - 1], NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }

                        catch (Exception e)
                        {
                            throw new FormatException("Invalid PLY stream header", e);
                        }

                        if (this.vertexCount < 0)
                        {
                            throw new FormatException("Invalid PLY stream header");
                        }

                        verticies = new PositionNormalVertex[this.vertexCount];

                        state     = PLYParser.ParserState.HEADER_VERTICIES_ELEMENT;
                    }
                    else if (line.ToLower().StartsWith("element face"))
                    {
                        string[]    parts = line.Split(new Char[] {' '});

                        try
                        {
                            this.faceCount      = Int32.Parse(parts[parts.Length - 1], NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }

                        catch (Exception e)
                        {
                            throw new FormatException("Invalid PLY stream header", e);
                        }

                        // The cap keeps faceCount * 3 from overflowing: 715827882 gives 2147483646
                        // slots, while 715827883 is rejected.
                        if ((this.faceCount < 0) || (this.faceCount > Int32.MaxValue / 3))
                        {
                            throw new FormatException("Invalid PLY stream header");
                        }

                        faces               = new PositionNormalVertex[this.faceCount * 3];

                        state               = PLYParser.ParserState.HEADER_FACES_ELEMENT;
                    }
                    else
                    {
                        throw new FormatException("Invalid PLY stream header.");
                    }

                }
                else if (state == PLYParser.ParserState.HEADER_VERTICIES_ELEMENT)
                {
                    // Exactly these six float properties, in this order, one per line; the loop
                    // reads one line ahead per property, so on exit line holds the line after nz.
                    String[]    checks = {"x", "y", "z", "nx", "ny", "nz"};

                    for (int idx = 0; idx < checks.Length; idx++)
                    {      
                        // A stream ending inside the properties also fails here, since null never
                        // equals a property string.
                        if (line != "property float " + checks[idx])
                        {
                            throw new FormatException("Unsupported PLY vertex format.");
                        }

                        line = PLYParser.nextLine(reader);
                    }

                    if (line == null)
                    {
                        throw new FormatException("Invalid PLY header.");
                    }

                    // Returning to HEADER with continue lets that state parse this face line; the
                    // faceCount check rejects a second face element.
                    if (line.StartsWith("element face"))
                    {
                        if (this.faceCount != -1)
                        {
                            throw new FormatException("Invalid PLY header.");
                        }

                        state           = PLYParser.ParserState.HEADER;

                        continue;
                    }
                    else if (line.StartsWith("end_header"))
                    {
                        // end_header is accepted only once both elements are declared;
                        // remainingElements is primed so the next data line lands at vertex 0.
                        if (this.faceCount == -1)
                        {
                            throw new FormatException("Invalid PLY header.");
                        }

                        this.state             = PLYParser.ParserState.READ_VERTICES_ELEMENT;
                        this.remainingElements = this.vertexCount;
                    }
                    else
                    {
                        throw new FormatException("Invalid PLY header.");                        
                    }
                }
                else if (state == PLYParser.ParserState.HEADER_FACES_ELEMENT)
                {
                    // Faces need exactly one property, a uchar-counted list of uint indices, under
                    // either name.
                    if ((line != "property list uchar uint vertex_indices") && (line != "property list uchar uint vertex_index"))
                    {
                        throw new FormatException("Invalid PLY header.");
                    }

                    line                    = PLYParser.nextLine(reader);

                    if (line == null)
                    {
                        throw new FormatException("Invalid PLY header.");
                    }


                    // Mirror of the vertex case; in both orders, vertices are read first after
                    // end_header.
                    if (line.StartsWith("element vertex"))
                    {
                        if (this.vertexCount != -1)
                        {
                            throw new FormatException("Invalid PLY header.");
                        }

                        this.state           = PLYParser.ParserState.HEADER;

                        continue;
                    }
                    else if (line.StartsWith("end_header"))
                    {
                        if (this.vertexCount == -1)
                        {
                            throw new FormatException("Invalid PLY header.");
                        }

                        this.state             = PLYParser.ParserState.READ_VERTICES_ELEMENT;
                        this.remainingElements = this.vertexCount;
                    }
                    else
                    {
                        throw new FormatException("Invalid PLY header.");                        
                    }
                }
                else if (state == PLYParser.ParserState.READ_VERTICES_ELEMENT)
                {
                    // Splitting on single spaces means a doubled or trailing space adds an empty
                    // part, and the count check rejects the line.
                    string[]    parts = line.Split(new Char[] {' '});

                    if (parts.Length != 6)
                    {
                        throw new FormatException("Invalid PLY vertex");
                    }

                    try
                    {
                        // The slot counts up while remainingElements counts down: with vertexCount
                        // 4, remaining 4, 3, 2, 1 give slots 0 to 3. A bad number or a line past
                        // the declared count lands in the catch.
                        verticies[this.vertexCount - this.remainingElements--] = new PositionNormalVertex()
                                                                                 {
                                                                                    x    = Single.Parse(parts[0], CultureInfo.InvariantCulture),
                                                                                    y    = Single.Parse(parts[1], CultureInfo.InvariantCulture),
                                                                                    z    = Single.Parse(parts[2], CultureInfo.InvariantCulture),
                                                                                    nx   = Single.Parse(parts[3], CultureInfo.InvariantCulture),
                                                                                    ny   = Single.Parse(parts[4], CultureInfo.InvariantCulture),
                                                                                    nz   = Single.Parse(parts[5], CultureInfo.InvariantCulture)
                                                                                 };
                    }

                    catch (Exception e)
                    {
                        throw new FormatException("Invalid PLY vertex", e);
                    }

                    // The switch follows storing the last vertex, so the next line read is the
                    // first face; with a face count of 0 the state stays here.
                    if ((this.remainingElements == 0) && (this.faceCount > 0))
                    {
                        this.remainingElements = this.faceCount;
                        this.state             = PLYParser.ParserState.READ_FACES_ELEMENT;
                    }
                }
                else if (state == PLYParser.ParserState.READ_FACES_ELEMENT)
                {
                    string[]    parts = line.Split(new Char[] {' '});

                    // Only triangles: the count must be the literal "3" followed by exactly three
                    // indices.
                    if ((parts.Length != 4) || (parts[0] != "3"))
                    {
                        throw new FormatException("Invalid PLY face");
                    }

                    try
                    {
                        // Each face owns three consecutive slots: with faceCount 2, the first face
                        // writes 0 to 2 and the second 3 to 5.
                        int     faceIdx = (faceCount - this.remainingElements--) * 3;
                        int     vertIdx = Int32.Parse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture);

                        // The FormatException thrown here is caught below and rewrapped as an
                        // invalid face.
                        if ((vertIdx < 0) || (vertIdx >= vertexCount))
                        {
                            throw new FormatException("Invalid PLY vertex index.");
                        }

                        // Assigning a struct element copies the vertex, so faces holds independent
                        // copies.
                        faces[faceIdx]       = verticies[vertIdx];

                        vertIdx              = Int32.Parse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture);

                        if ((vertIdx < 0) || (vertIdx >= vertexCount))
                        {
                            throw new FormatException("Invalid PLY vertex index.");
                        }

                        faces[faceIdx + 1]   = verticies[vertIdx];

                        vertIdx              = Int32.Parse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture);

                        if ((vertIdx < 0) || (vertIdx >= vertexCount))
                        {
                            throw new FormatException("Invalid PLY vertex index.");
                        }

                        faces[faceIdx + 2]   = verticies[vertIdx];
                    }

                    catch (Exception e)
                    {
                        throw new FormatException("Invalid PLY face", e);
                    }

                    // Anything left in the stream after the last face is not read.
                    if (remainingElements == 0)
                    {
                        break;
                    }
                }

                line = PLYParser.nextLine(reader);
            }

           // If the stream ends early, unfilled face slots keep zero defaults; if no face element
           // was declared, faces is still null.
           return faces;
        }
        #endregion
    }
}
