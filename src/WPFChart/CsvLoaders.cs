/*
 * Reads a calibration CSV into per-sensor arrays that the caller supplies. The header tells which
 * sensor each six-column group belongs to. The first data row gives both magnetometer and
 * accelerometer values, and later rows add magnetometer values only. Any exception while reading
 * or parsing makes LoadCalCsv return false, and whatever was filled so far stays in the arrays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.IO;
using System.Windows;
using System.Linq;
using NationalInstruments.Restricted;
using MessageBox = System.Windows.MessageBox;
namespace WPFChart
{
    public class CsvLoaders
    {
        /// <summary>
        /// The arrays are indexed by sensor number, so each must be sized past the highest number
        /// and every magnetometer list must already exist. The ref parameters are only written
        /// through, never reassigned.
        /// </summary>
        public static bool LoadCalCsv(string filename, ref List<double>[] magx, ref List<double>[] magy, ref List<double>[] magz, ref double[] accx,ref double[] accy,ref double[] accz)
        {
            CultureInfo culture = new CultureInfo(CultureInfo.CurrentCulture.Name);
            // Cells are split on the current culture's list separator, so the file must use that
            // same separator.
            String separator = culture.TextInfo.ListSeparator;
            List<int> sensorIndices = new List<int>();
            try
            {
                var lines = File.ReadAllLines(filename).ToList(); // get file
                string[] header = lines[0].Split(separator.ToCharArray()); // read header
                int max = -1;
                foreach (string s in header)
                {
                    if (s != "") // no empty stuff please
                    {
                        int sensorNumber = int.Parse(s.Split('_')[1]); // keep only numbers, there are empty sensors that appear normally
                        // A number is added only if it is larger than every number before it, so
                        // the repeated header cells of one sensor collapse to a single index.
                        // Example: six columns tagged _1 followed by six tagged _3 give [1, 3].
                        if (sensorNumber > max)
                        {
                            max = sensorNumber;
                            sensorIndices.Add(max);
                        }
                    }
                }
                lines.RemoveAt(0); // remove header

                string[] firstRow = lines[0].Split(separator.ToCharArray());
                // Each sensor takes six columns: three magnetometer values, then three
                // accelerometer values. Group i maps to sensorIndices[i], and cells flagged by
                // IsEmpty are read as 0.
                for (int i = 0; i < (firstRow.Length / 6); i++) // first row
                {
                    accx[sensorIndices[i]] = double.Parse(firstRow[i * 6 + 3].IsEmpty() ? "0" : firstRow[i * 6 + 3]); // sensor column index
                    accy[sensorIndices[i]] = double.Parse(firstRow[i * 6 + 4].IsEmpty() ? "0" : firstRow[i * 6 + 4]); // sensor column index
                    accz[sensorIndices[i]] = double.Parse(firstRow[i * 6 + 5].IsEmpty() ? "0" : firstRow[i * 6 + 5]); // sensor column index

                    magx[sensorIndices[i]].Add( double.Parse(firstRow[i * 6].IsEmpty() ? "0" : firstRow[i * 6])); // sensor column index
                    magy[sensorIndices[i]].Add(double.Parse(firstRow[i * 6+1].IsEmpty() ? "0" : firstRow[i * 6+1])); // sensor column index
                    magz[sensorIndices[i]].Add(double.Parse(firstRow[i * 6+2].IsEmpty() ? "0" : firstRow[i * 6+2])); // sensor column index
                }
                lines.RemoveAt(0); // remove first row

                // Rows after the first add only the three magnetometer columns of each group.
                foreach (string[] current in from line in lines select line.Split(separator.ToCharArray()))
                {
                    for (int i = 0; i < (current.Length / 6); i++)
                    {
                        magx[sensorIndices[i]].Add(double.Parse(current[i * 6].IsEmpty() ? "0" : current[i * 6])); // sensor column index
                        magy[sensorIndices[i]].Add(double.Parse(current[i * 6 + 1].IsEmpty() ? "0" : current[i * 6 + 1])); // sensor column index
                        magz[sensorIndices[i]].Add(double.Parse(current[i * 6 + 2].IsEmpty() ? "0" : current[i * 6 + 2])); // sensor column index
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
