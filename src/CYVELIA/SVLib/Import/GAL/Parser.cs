/*
 * Reads a GenePix ArrayList (GAL) text file into a GALData holding block definitions, column names
 * and one entry per data row. Read runs ReadHeader and then ReadBody on the same StreamReader, so
 * the body starts at the line after the column-name line. Any failure while reading the header
 * becomes a FileFormatException, and any failure in the body becomes an ImportException. ReadBody
 * depends on the column names and block list that the header stored in GALData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CYVELIA.SVLib.Import;

namespace CYVELIA.SVLib.Import.GAL
{
    public class Block
    {
        public int Number { get; set; }
        public int XOrigin { get; set; }
        public int YOrigin { get; set; }
        public int FeatureDiameter { get; set; }
        public int XFeatures { get; set; }
        public int XSpacing { get; set; }
        public int YFeatures { get; set; }
        public int YSpacing { get; set; }
    }

    /// <summary>
    /// BlockCount stays null when the header has no BlockCount line, and that switches off every
    /// upper-bound check on block numbers. Blocks and Entries are created with the object and only
    /// filled, never replaced.
    /// </summary>
    public class GALData
    {
        public int? BlockCount { get; set; }
        public int ColumnsCount { get; set; }
        public string[] Columns { get; set; }

        private readonly List<Block> _blocks = new List<Block>();
        public List<Block> Blocks { get { return _blocks; } }

        private readonly List<Entry> _entries = new List<Entry>();
        public List<Entry> Entries { get { return _entries; } }

    }

    public class Parser
    {
        /// <summary>
        /// Wrapping exceptions keeps conversion and index errors from escaping as raw exceptions;
        /// callers see only the two import exception types.
        /// </summary>
        public GALData Read(StreamReader file)
        {
            GALData data;
            try
            {
                data = ReadHeader(file);
            }
            catch (Exception ex)
            {
                throw new FileFormatException("Not a GAL file (invalid header).", ex);
            }

            try
            {
                ReadBody(file, data);
            }
            catch (Exception ex)
            {
                throw new ImportException("Body of GAL file contains invalid data.", ex);
            }

            return data;
        }

        private void ReadBody(StreamReader file, GALData data)
        {
            string line;
            int iBlock, iColumn, iRow, iId, iName;

            // A missing column name maps to index 0, so 0 doubles as "absent". This is why the id
            // and name checks below test for an index above 0.
            if (data.Columns.Any())
            {
                var cols = data.Columns.ToList();
                iBlock = data.Columns.Contains("block") ? cols.IndexOf("block") : 0;
                iColumn = data.Columns.Contains("column") ? cols.IndexOf("column") : 0;
                iRow = data.Columns.Contains("row") ? cols.IndexOf("row") : 0;
                iId = data.Columns.Contains("id") ? cols.IndexOf("id") : 0;
                iName = data.Columns.Contains("name") ? cols.IndexOf("name") : 0;
            }
            else
            {
                throw new ImportException("Column definition in header not found.");
            }

            // Since 0 means absent, column and row are accepted only when they are found after the
            // first field.
            if (iColumn == 0 || iRow == 0)
                throw new ImportException("Row or column not defined or found.");
            
            while ((line = file.ReadLine()) != null)
            {
                // Only spaces are trimmed, so a leading tab still yields an empty first field and
                // the indices stay aligned.
                var split = line.Trim(' ').Split('\t');
                if (split.Length < 4)
                {
                    throw new Exception(String.Format("Not enough columns in entry: {0}", line));
                }

                // Non-numeric fields make Convert.ToInt32 throw; Read reports that as an
                // ImportException.
                int blocknumber = Convert.ToInt32(split[iBlock]);
                if (data.BlockCount != null && blocknumber > data.BlockCount.Value)
                {
                    throw new ImportException(String.Format("Block number greater than defined in header: {0} > {1}", blocknumber, data.BlockCount.Value));
                }
                if (blocknumber < 1)
                {
                    throw new ImportException(String.Format("Block number too small: {0}", blocknumber));
                }

                var e = new Entry
                    {
                        Block = data.Blocks.FirstOrDefault(x => x.Number == blocknumber),
                        Column = Convert.ToInt32(split[iColumn]),
                        Row = Convert.ToInt32(split[iRow])
                    };

                if (iId > 0)
                    e.Id = split[iId];

                if (iName > 0)
                    e.Name = split[iName];

                data.Entries.Add(e);
            }
        }

        private GALData ReadHeader(StreamReader file)
        {
            var data = new GALData();

            // At end of file, ReadLine returns null and Trim throws, which Read turns into a
            // FileFormatException.
            string line = file.ReadLine().Trim();
            var split = line.Split(_split, StringSplitOptions.RemoveEmptyEntries);
            double atf;
            // The English culture makes "1.0" parse with a dot. A line with a single token throws
            // here, before the count check, and still ends as a FileFormatException.
            bool success = double.TryParse(split[1], NumberStyles.Float,
                                              new CultureInfo("en"), out atf);

            // The line must be exactly "ATF" plus a version equal to 1 within 1e-6; "ATF 1.0"
            // passes and "ATF 1.1" fails.
            if (!success || split.Count() != 2 || split[0] != "ATF" || Math.Abs(atf - 1) > 0.000001)
            {
                throw new ImportException(String.Format("Required header line (ATF) not found or invalid: {0}", line));
            }
            
            line = file.ReadLine().Trim();
            split = line.Split(_split, StringSplitOptions.RemoveEmptyEntries);
            if (split.Count() != 2)
            {
                throw new ImportException(String.Format("Required header line (second) not found or invalid: {0}", line));
            }

            // lineCount counts the optional header lines, including the column-name line that ends
            // the header.
            int lineCount = Convert.ToInt32(split[0]);

            data.ColumnsCount = Convert.ToInt32(split[1]);

            line = file.ReadLine().Trim();
            line = RemoveQuotes(line);
            // The type line is compared without regard to case, after any enclosing quotes are
            // removed.
            if (!string.Equals(line, "Type=GenePix ArrayList v1.0", StringComparison.CurrentCultureIgnoreCase))
            {
                throw new ImportException(String.Format("Required header line (type) not found or invalid: {0}", line));
            }

            // lineNum starts at 1, so only lineCount − 1 lines are parsed as key=value pairs. The
            // line read when the loop breaks stays in line and becomes the column-name line. With
            // lineCount = 3, lines A and B are parsed and line C holds the column names.
            int lineNum = 1;
            while ((line = file.ReadLine()) != null)
            {
                // we have to stop now, the rest is handled as data
                if (lineNum == lineCount) { break; }

                line = RemoveQuotes(line);
                string[] s = line.Split('=');
                string key = s[0].ToLower();

                // Keys are lowercased. BlockCount and BlockType are tested before the generic
                // "block" prefix because both also start with "block".
                if (key == "blockcount")
                {
                    data.BlockCount = Convert.ToInt32(s[1]);
                }
                else if(key == "blocktype")
                {
                    int type = Convert.ToInt32(s[1]);
                    if (type != 0)
                        throw new ImportException(String.Format("Block type {0} not supported.", type));
                }
                else if (key.StartsWith("block"))
                {
                    // The number follows the five-letter prefix, so "Block12" gives 12. Block
                    // numbers must be unique and at least 1, and they are capped only if
                    // BlockCount appeared earlier in the header.
                    var newblock = ReadHeaderBlock(Convert.ToInt32(s[0].Substring(5).Trim()), s[1]);
                    if (data.Blocks.Any(x => x.Number == newblock.Number))
                    {
                        throw new ImportException(String.Format("Duplicate block with number {0} found.", newblock.Number));
                    }
                    if(newblock.Number < 1 || (data.BlockCount != null && newblock.Number > data.BlockCount.Value))
                    {
                        throw new ImportException(String.Format("Invalid block number {0}", newblock.Number));
                    }
                    data.Blocks.Add(newblock);
                }

                lineNum++;
            }

            // If the file ended inside the header, line is null here and ToLower throws. The count
            // must match the second header line, and quotes are stripped only after splitting.
            data.Columns = line.ToLower().Split(_split, StringSplitOptions.RemoveEmptyEntries);
            if (data.Columns.Count() != data.ColumnsCount)
            {
                throw new ImportException(String.Format("Required header line (last) not found or invalid: {0}", line));
            }

            // remove quotes
            for (int i = 0; i < data.Columns.Length; i++)
            {
                data.Columns[i] = data.Columns[i].Replace("\"", "");
            }

            return data;
        }

        private static string RemoveQuotes(string line)
        {
            if (line.StartsWith("\""))
            {
                // Keeps the text between the leading quote and the last quote, so "\"Type=X\""
                // becomes Type=X. A lone leading quote gives a length of −1, and Substring throws.
                line = line.Substring(1, line.LastIndexOf('\"') - 1);
            }
            return line;
        }

        private Block ReadHeaderBlock(int number, string line)
        {
            var block = new Block{Number = number};

            // The value must contain seven comma-separated integers in this order: X origin, Y
            // origin, feature diameter, X feature count, X spacing, Y feature count, Y spacing.
            string[] values = line.Split(new[]{','}, StringSplitOptions.RemoveEmptyEntries);
            if (values.Count() != 7)
            {
                throw new ImportException("Block: Invalid parameter count.");
            }
            block.XOrigin = Convert.ToInt32(values[0].Trim());
            block.YOrigin = Convert.ToInt32(values[1].Trim());
            block.FeatureDiameter = Convert.ToInt32(values[2].Trim());
            block.XFeatures = Convert.ToInt32(values[3].Trim());
            block.XSpacing = Convert.ToInt32(values[4].Trim());
            block.YFeatures = Convert.ToInt32(values[5].Trim());
            block.YSpacing = Convert.ToInt32(values[6].Trim());

            return block;
        }

        /// <summary>
        /// Header lines are split on spaces and tabs, and empty tokens are dropped.
        /// </summary>
        private readonly char[] _split = new[] { ' ', '\t' };
    }
}
