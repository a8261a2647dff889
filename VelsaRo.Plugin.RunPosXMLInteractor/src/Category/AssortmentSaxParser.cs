/*
 * Scans the assortment stream one character at a time with a two-state machine and turns each
 * <row>…</row> span into a code/name pair for the callback. In Idle it looks for "<" followed by
 * "row>". In Row it appends characters until the buffer ends with "</row>", then parses the row
 * with DynamicXml and returns to Idle. The state is kept in a field, so it carries across calls on
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Text;

namespace VelsaRo.Plugin.RunPosXMLInteractor.Category
{
    public class AssortmentSaxParser
    {
        private readonly Action<KeyValuePair<string, string>> _onRowAction;
        private States _currentState;

        public AssortmentSaxParser(Action<KeyValuePair<string, string>> onRowAction)
        {
            _onRowAction = onRowAction;
            _currentState = States.Idle;
        }

        public void ParseStream(StreamReader stream)
        {
            var buf = new StringBuilder();
            var sb = new StringBuilder();
            // The opening tag is consumed in Idle, so the buffer starts with it to give ParseRow a
            // complete element.
            sb.Append("<row>");
            var carray = new char[5];

            while (!stream.EndOfStream)
            {
                switch (_currentState)
                {
                    case States.Idle:
                        if (stream.Read() == '<') 
                        {
                            buf.Clear();
                            stream.Read(carray, 0, 4);
                            if (buf.Append(carray).ToString().StartsWith("row>"))
                            {
                                _currentState = States.Row;
                            }
                        }
                        break;

                    case States.Row:
                        var c = (char)stream.Read();
                        sb.Append(c);
                        // The row ends at the first "</row>" in the buffer; any other tag, however
                        // short, is copied through one character at a time.
                        if (c == '>' && sb.Length >= 11 && sb.ToString(sb.Length - 6, 6) == "</row>")
                        {
                            _currentState = States.Idle;
                            ParseRow(sb.ToString());
                            sb.Clear();
                            sb.Append("<row>");
                        }
                        break;
                }
            }


            // Ending the stream inside a row raises an exception, so Read never delivers a
            // dictionary built from a truncated file.
            if (_currentState != States.Idle)
            {
                throw new EndOfStreamException("Unexpected end of assortment.xml, no </row> tag at the end");
            }
        }

        private void ParseRow(string row)
        {
            dynamic xmlRow = DynamicXml.Parse(row);
            // A row without a code is skipped; a null key would abort the whole reload.
            if (xmlRow.code == null) return;
            // Both values come from DynamicXml member lookups, so a row with no g2name child gives
            // a null value.
            var kv = new KeyValuePair<string, string>(xmlRow.code, xmlRow.g2name);
            _onRowAction(kv);
        }

        private enum States
        {
            Idle, Row
        }
    }
}
