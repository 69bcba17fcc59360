/*
 * Parses FBX data into Node trees under a nameless root node. IsBinary compares the file's opening
 * bytes with the binary header to tell which reader applies. ReadBinary reads the header and then
 * nested records, each with scalar or array properties; ReadText tokenizes the whole string and
 * builds nodes recursively from the token list. Scalar integers are stored as long and other
 * scalar numbers as double, so callers convert with Convert rather than casting.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Reads an FBX file, binary or ASCII, into one tree of nodes: each a name, its properties
/// (long, double, string, byte[] or, for arrays, double[]) and its child nodes.
/// </summary>
public class FBXImporter
{
    public class Node
    {
        public string Name;
        public List<object> Props = new List<object>();
        public List<Node> Nodes = new List<Node>();

        public Node Find(string name)
        {
            return Nodes.Find(n => n.Name == name);
        }

        /// <summary>
        /// The node's numbers: a binary array, an ASCII "a:" child (FBX 7) or the values given
        /// inline.
        /// </summary>
        public double[] Array()
        {
            // A binary array is stored as one double[] property and is returned as is.
            if (Props.Count == 1 && Props[0] is double[])
            {
                return (double[])Props[0];
            }
            Node a = Find("a");
            List<object> values = a != null ? a.Props : Props;
            double[] numbers = new double[values.Count];
            for (int i = 0; i < numbers.Length; i++)
            {
                numbers[i] = System.Convert.ToDouble(values[i], CultureInfo.InvariantCulture);
            }
            return numbers;
        }
    }

    const string Magic = "Kaydara FBX Binary  \0";

    public static bool IsBinary(string Path)
    {
        byte[] head = new byte[Magic.Length];
        using (FileStream fs = File.OpenRead(Path))
        {
            // A file shorter than the header cannot be binary.
            if (fs.Read(head, 0, head.Length) < head.Length)
            {
                return false;
            }
        }
        return Encoding.ASCII.GetString(head) == Magic;
    }

    public static Node ReadBinary(string Path)
    {
        Node root = new Node();
        using (BinaryReader r = new BinaryReader(File.OpenRead(Path)))
        {
            // The magic, then 0x1A 0x00, then the version: from 7500 on, records give their
            // offsets and counts in 64 bits.
            r.ReadBytes(Magic.Length + 2);
            // The version decides the record header width for the whole file.
            bool wide = r.ReadUInt32() >= 7500;
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                Node n = ReadRecord(r, wide);
                if (n == null)
                {
                    break;
                }
                root.Nodes.Add(n);
            }
        }
        return root;
    }

    /// <summary>One node record, or null for the empty record that ends a list of nodes.</summary>
    static Node ReadRecord(BinaryReader r, bool wide)
    {
        // Record header: the absolute file offset where the record ends, the property count, the
        // property list's byte length (skipped) and the name's length.
        long end = wide ? (long)r.ReadUInt64() : r.ReadUInt32();
        long count = wide ? (long)r.ReadUInt64() : r.ReadUInt32();
        if (wide)
        {
            r.ReadUInt64();
        }
        else
        {
            r.ReadUInt32();
        }
        int nameLength = r.ReadByte();
        // The whole header is read first, 13 or 25 bytes, so a null record leaves the stream past
        // it.
        if (end == 0)
        {
            return null;
        }
        Node n = new Node();
        n.Name = Encoding.ASCII.GetString(r.ReadBytes(nameLength));
        for (long i = 0; i < count; i++)
        {
            n.Props.Add(ReadProperty(r));
        }
        // Children follow the properties up to the record's end, and a null record ends the list
        // early.
        while (r.BaseStream.Position < end)
        {
            Node child = ReadRecord(r, wide);
            if (child == null)
            {
                break;
            }
            n.Nodes.Add(child);
        }
        // Seeking to the end skips any bytes not read, so the next sibling starts at its offset.
        r.BaseStream.Position = end;
        return n;
    }

    static object ReadProperty(BinaryReader r)
    {
        char type = (char)r.ReadByte();
        switch (type)
        {
            // Scalars widen to long or double, so callers see two numeric types.
            case 'Y': return (long)r.ReadInt16();
            case 'C': return (long)r.ReadByte();
            case 'I': return (long)r.ReadInt32();
            case 'L': return r.ReadInt64();
            case 'F': return (double)r.ReadSingle();
            case 'D': return r.ReadDouble();
            // Strings and raw data are length-prefixed; strings decode as UTF-8.
            case 'S': return Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
            case 'R': return r.ReadBytes(r.ReadInt32());
        }
        // Any other type code is read as an array: element count, encoding, then byte length.
        int length = r.ReadInt32();
        int encoding = r.ReadInt32();
        byte[] data = r.ReadBytes(r.ReadInt32());
        // Encoding 1 is zlib: a 2-byte header before the deflate stream.
        Stream s = encoding == 1 ? (Stream)new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress) : new MemoryStream(data);
        double[] values = new double[length];
        using (BinaryReader a = new BinaryReader(s))
        {
            for (int i = 0; i < length; i++)
            {
                switch (type)
                {
                    // Every element becomes a double whatever its stored type; unmatched codes
                    // read single bytes.
                    case 'f': values[i] = a.ReadSingle(); break;
                    case 'd': values[i] = a.ReadDouble(); break;
                    case 'l': values[i] = a.ReadInt64(); break;
                    case 'i': values[i] = a.ReadInt32(); break;
                    default: values[i] = a.ReadByte(); break;
                }
            }
        }
        return values;
    }

    public static Node ReadText(string Text)
    {
        List<string> tokens = Tokens(Text);
        int i = 0;
        Node root = new Node();
        ReadNodes(tokens, ref i, root);
        return root;
    }

    /// <summary>
    /// Keys ("Name:"), strings (kept with their opening quote), braces, and bare values; commas,
    /// white space and ';' comments are dropped.
    /// </summary>
    static List<string> Tokens(string t)
    {
        List<string> tokens = new List<string>();
        int i = 0;
        while (i < t.Length)
        {
            char c = t[i];
            if (c == ';')
            {
                while (i < t.Length && t[i] != '\n')
                {
                    i++;
                }
            }
            else if (char.IsWhiteSpace(c) || c == ',')
            {
                i++;
            }
            else if (c == '{' || c == '}')
            {
                tokens.Add(c.ToString());
                i++;
            }
            else if (c == '"')
            {
                int end = t.IndexOf('"', i + 1);
                tokens.Add(t.Substring(i, end - i));
                i = end + 1;
            }
            else
            {
                int start = i;
                // A bare token stops at white space or a delimiter and keeps a ':' it meets, so
                // "Vertices: *8" gives "Vertices:" and "*8".
                while (i < t.Length && !char.IsWhiteSpace(t[i]) && ",{}\";".IndexOf(t[i]) < 0)
                {
                    if (t[i++] == ':')
                    {
                        break;
                    }
                }
                tokens.Add(t.Substring(start, i - start));
            }
        }
        return tokens;
    }

    static bool IsKey(string token)
    {
        // Quoted strings ending in ':' are values, not keys.
        return token[0] != '"' && token.EndsWith(":");
    }

    static void ReadNodes(List<string> tokens, ref int i, Node parent)
    {
        // Reads sibling nodes until a '}' or the end; the caller steps past that '}'.
        while (i < tokens.Count && tokens[i] != "}")
        {
            Node n = new Node();
            n.Name = tokens[i++].TrimEnd(':');
            // Values run until a brace or the next key, which starts a sibling.
            while (i < tokens.Count && tokens[i] != "{" && tokens[i] != "}" && !IsKey(tokens[i]))
            {
                string s = tokens[i++];
                long l;
                double d;
                if (s[0] == '"')
                {
                    n.Props.Add(s.Substring(1));
                }
                else if (s[0] == '*')
                {
                    // An array's length: its values follow in braces.
                }
                else if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                {
                    // Integers are tried before doubles, so "5" stays a long and "5.0" becomes a
                    // double.
                    n.Props.Add(l);
                }
                else if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    n.Props.Add(d);
                }
                else
                {
                    // Anything else, such as a bare letter, is kept as a string.
                    n.Props.Add(s);
                }
            }
            if (i < tokens.Count && tokens[i] == "{")
            {
                // Steps past '{', reads the children, then past the matching '}'.
                i++;
                ReadNodes(tokens, ref i, n);
                i++;
            }
            parent.Nodes.Add(n);
        }
    }
}
