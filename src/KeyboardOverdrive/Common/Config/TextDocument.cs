/*
 * Holds a text as a list of lines that can be edited by index, and joins them back with the
 * platform newline as Text or as UTF-8 Bytes. Each constructor starts with an empty Lines list and
 * fills it through the stream-based SetLines, which only appends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;


namespace KeyboardOverdrive.Common.Config
{
    public class TextDocument
    {
        public List<string> Lines { get; private set; }
        public string Text
        {
            get
            {
                string retVal = "";

                // Lines are joined rather than terminated: ["a","b"] gives "a", NewLine, "b". A
                // trailing line break in the input is therefore not kept, and an empty list gives
                // an empty string.
                for (int i = 0; i < Lines.Count; ++i)
                {
                    if (i > 0)
                        retVal += Environment.NewLine;

                    retVal += Lines[i];
                }

                return retVal;
            }
        }

        public byte[] Bytes
        {
            get
            {
                return Encoding.UTF8.GetBytes(Text);
            }
        }

        public TextDocument(MemoryStream stream)
        {
            Lines = new List<string>();
            // Rewinds the stream so that one already written or read is loaded from its start.
            stream.Position = 0;

            SetLines(stream);
        }

        public TextDocument(byte[] documentBytes)
        {
            Lines = new List<string>();
            SetLines(documentBytes);
        }

        public TextDocument(string documentText)
        {
            Lines = new List<string>();
            byte[] documentBytes = Encoding.UTF8.GetBytes(documentText);

            SetLines(documentBytes);
        }

        private void SetLines(byte[] documentbytes)
        {
            MemoryStream stream = new MemoryStream(documentbytes);

            SetLines(stream);
        }

        private void SetLines(MemoryStream stream)
        {
            StreamReader reader = null;

            try
            {
                reader = new StreamReader(stream);

                string currentLine = null;
                // ReadLine splits on \r, \n or \r\n and drops the breaks, so mixed line endings
                // all come back as the platform newline in Text.
                while ((currentLine = reader.ReadLine()) != null)
                    Lines.Add(currentLine);

            }
            finally
            {
                // Closing the reader also closes the underlying stream, so a stream passed to the
                // constructor can't be used afterwards.
                if (reader != null)
                    reader.Close();
            }

        }

        public void AppendLine(string lineText)
        {
            Lines.Add(lineText);
        }

        public void RemoveLine(int index)
        {
            // An index outside 0..Count-1 makes the List throw ArgumentOutOfRangeException. For
            // AddLine an index equal to Count is allowed and appends.
            Lines.RemoveAt(index);
        }

        public void AddLine(int index, string text)
        {
            Lines.Insert(index, text);
        }

        public void ReplaceLine(int index, string text)
        {
            Lines[index] = text;
        }
    }
}
