/*
 * Keeps a per-product autostart list in a text file with one product id per line, under the
 * FrontFace product data path's Autostart entry. Each instance holds one id. Add, Remove and
 * IsAutostart each read the whole file through getLines while holding a lock, and Add and Remove
 * rewrite it through writeLines only when the id's presence changes.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace branolix.m.Sdk {
    public class Autostart {

        /// <summary>
        /// Compared to whole lines with ordinal, case-sensitive equality, so "App" and "app" are
        /// separate entries.
        /// </summary>
        private string _productId;

        internal Autostart(string productId) {
            _productId = productId; 
        }

        /// <summary>
        /// The autostart entry of the app in that folder, under the folder's name.
        /// </summary>
        internal static Autostart LoadAutostart(string appFolder) {
            // Path.GetFileName keeps only the last segment, so "C:\Apps\Foo" gives the id "Foo".
            return new Autostart(Path.GetFileName(appFolder));
        }

        public void Add() {
            // An id already listed leaves the file untouched, so the same id is never added twice;
            // otherwise "a\nb\n" plus "c" becomes "a\nb\nc\n".
            lock (PathManager.GetAndCreateIf(PathManager.Instance.GetProductDataPath("FrontFace")).GetAndCreateIf("Autostart")) {

                List<String> lines = getLines();

                if (!lines.Contains(_productId)) {
                    lines.Add(_productId);
                    writeLines(lines);
                }
            }
        }

        public void Remove() {
            lock (PathManager.GetAndCreateIf(PathManager.Instance.GetProductDataPath("FrontFace")).GetAndCreateIf("Autostart")) {

                List<String> lines = getLines();

                if (lines.Contains(_productId)) {
                    lines.Remove(_productId);
                    writeLines(lines);
                }
            }
        }

        public bool IsAutostart() {
            bool ret = false;

            lock (PathManager.GetAndCreateIf(PathManager.Instance.GetProductDataPath("FrontFace")).GetAndCreateIf("Autostart")) {

                List<String> lines = getLines();

                ret = lines.Contains(_productId);
            }
            return ret;
        }

        private List<String> getLines() {
            String content = Converter.ReadAllText(PathManager.GetAndCreateIf(PathManager.Instance.GetProductDataPath("FrontFace")).GetAndCreateIf("Autostart"));

            StringReader reader = new StringReader(content);

            List<String> lines = new List<String>();
            // ReadLine splits on \r\n, \n or \r, so a trailing newline adds no blank entry and
            // empty content gives an empty list.
            String line = reader.ReadLine();

            while (line != null) {
                lines.Add(line);
                line = reader.ReadLine();
            }

            return lines;
        }

        private void writeLines(List<String> lines) {

            StringBuilder builder = new StringBuilder();
            foreach(String line in lines) {
                // Every id, the last included, ends with Environment.NewLine, which getLines reads
                // back without a blank line.
                builder.AppendLine(line);
            }

            File.WriteAllText(PathManager.GetAndCreateIf(PathManager.Instance.GetProductDataPath("FrontFace")).GetAndCreateIf("Autostart"), builder.ToString());
        }
    }
}
