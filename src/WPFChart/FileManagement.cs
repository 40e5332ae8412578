/*
 * Exports the magnetometer calibration samples and accelerometer offsets as a CSV table, written
 * to a path the user picks in a save dialog. Save checks that both procedures report Succesful,
 * asks for a path, then has BuildCsv fill the shared StringBuilder and writes it in one call.
 * BuildCsv writes a header of six columns per IMU slot, then one row per sample index up to the
 * longest magnetometer list, with zero where a list has run out.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Linq;


namespace WPFChart
{

    class FileManagement
    {

        /// <summary>
        /// Reused between calls; holds the table that BuildCsv built until Save writes it out.
        /// </summary>
        private StringBuilder mCsv;
        private MagCalProcedure mMag;
        private AccCalProcedure mAcc;
        private SdkDataCollection mSdk;

        /// <summary>
        /// The three objects are kept by reference, so Save exports whatever they hold at the
        /// moment it is called.
        /// </summary>
        public FileManagement(MagCalProcedure mag, AccCalProcedure acc, SdkDataCollection sdk)
        {
            mMag = mag;
            mAcc = acc;
            mSdk = sdk;
            mCsv = new StringBuilder();
        }

        public bool Save()
        {
            // Past this check the method returns true whether the dialog ends in OK or not.
            if (!mAcc.Succesful || !mMag.Succesful) { return false; }

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "csv file (*.csv)|*.csv";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;

            using (SaveFileDialog sfd = saveFileDialog1)
            {
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    BuildCsv();
                    if (sfd.FileName != null)
                    {
                       System.IO.File.WriteAllText(sfd.FileName, mCsv.ToString());
                    }
                }
            }
            return true;
        }

        public void BuildCsv()
        {
            // Each build starts from an empty table, so a second save writes one table, not two.
            mCsv.Clear();
            // Fields are joined by the current culture's list separator, and the numbers are
            // formatted by the same culture, so under de-DE a row reads like "12,5;3,1;".
            string listSeparator = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name).TextInfo.ListSeparator;


            // rowCount is the longest of the 48 lists, e.g. X, Y and Z lists of 1990, 2010 and
            // 2000 samples in one slot give 2010 data rows.
            int rowCount = 0;
            for (int j = 0; j < 16; j++)
            {
                rowCount = Math.Max(mMag.MagXDataFinal[j].Count(), rowCount);
                rowCount = Math.Max(mMag.MagYDataFinal[j].Count(), rowCount);
                rowCount = Math.Max(mMag.MagZDataFinal[j].Count(), rowCount);
            }


            // Column names use the zero-based slot index, so the sensor confirmed as "Sensor 3"
            // appears as MAGX_2; every field, the last included, ends with a separator.
            for (int slot = 0; slot < mSdk.Sensors.Count; slot++)
            {
                if (mSdk.Sensors[slot] == SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU)
                {
                    mCsv.Append("MAGX_" + slot + listSeparator);
                    mCsv.Append("MAGY_" + slot + listSeparator);
                    mCsv.Append("MAGZ_" + slot + listSeparator);
                    mCsv.Append("ACCOFFSETX_" + slot + listSeparator);
                    mCsv.Append("ACCOFFSETY_" + slot + listSeparator);
                    mCsv.Append("ACCOFFSETZ_" + slot + listSeparator);
                }
            }

            mCsv.Append(Environment.NewLine);
            for (int h = 0; h < rowCount; h++)
            {

                for (int slot = 0; slot < mSdk.Sensors.Count; slot++)
                {
                    if (mSdk.Sensors[slot] == SdkDataCollection.SensorTypes.SENSOR_TRIGNO_IMU)
                    {
                        // A slot with no sample at row h gets 0 here, so every row has as many
                        // fields as the header.
                        if (mMag.MagXDataFinal[slot].Count() <= h) { mCsv.Append(0 + listSeparator); }
                        else { mCsv.Append(mMag.MagXDataFinal[slot][h] + listSeparator); }

                        if (mMag.MagYDataFinal[slot].Count() <= h) { mCsv.Append(0 + listSeparator); }
                        else { mCsv.Append(mMag.MagYDataFinal[slot][h] + listSeparator); }

                        if (mMag.MagZDataFinal[slot].Count() <= h) { mCsv.Append(0 + listSeparator); }
                        else { mCsv.Append(mMag.MagZDataFinal[slot][h] + listSeparator); }

                        // Offsets appear only in the first data row; later rows put 0 in those
                        // three columns.
                        if (h < 1)
                        {
                            mCsv.Append(mAcc.AccXOffset[slot] + listSeparator);
                            mCsv.Append(mAcc.AccYOffset[slot] + listSeparator);
                            mCsv.Append(mAcc.AccZOffset[slot] + listSeparator);
                        }
                        else
                        {
                            mCsv.Append(0 + listSeparator);
                            mCsv.Append(0 + listSeparator);
                            mCsv.Append(0 + listSeparator);
                        }

                    }


                }
                mCsv.Append(Environment.NewLine);

            }
        }


    }
}
