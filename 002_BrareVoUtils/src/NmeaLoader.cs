/*
 * Loads NMEA text into a GpsFile. Each line is parsed by Nav.Parse into NavData records, and the
 * valid ones go into a shared buffer. Each group that starts at an RMC record and ends just before
 * the next RMC is merged into one record and appended as a GeoPoint. A group is emitted only once
 * the following RMC has arrived, so after the last line a forced pass flushes the final group.
 * Accelerometer readings within a group are averaged into the point, and parse errors on a line
 * are swallowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using BrareVo.NavEl;

namespace BrareVo.Utils
{
    public class NmeaLoader
    {
        static System.Globalization.CultureInfo _enUS = new System.Globalization.CultureInfo("en-US");
        static StringComparison _invariantCultureIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
        /// <summary>
        /// Input files are decoded with code page 1251.
        /// </summary>
        static Encoding _nmeaEncodingDefault = Encoding.GetEncoding(1251);
        /// <summary>
        /// Record type that opens a group; everything before the first one in the buffer is
        /// discarded.
        /// </summary>
        static NavType _firstNmeaPacket = NavType.nmeaGPRMC;

        #region LoadNmea

        /// <summary>
        /// Read errors are caught and not thrown; a failed file gives a target with no points or
        /// only some points, and the error in its Description.
        /// </summary>
        public static void LoadNmea(string fileName, GpsFile target)
        {
            try {
                using (StreamReader reader = new StreamReader(fileName, _nmeaEncodingDefault)) {
                    LoadNmea(reader, target);
                }
            } catch (Exception ex) {
                // ошибка чтения файла ex.Message
                string message = target.Name + ": " + ex.Message;
                target.Description = message;
            }
        }

        static void LoadNmea(TextReader reader, GpsFile target)
        {
            ArrayList multiplet = new ArrayList();

            // FileType is set before reading, so it is Nmea even when no line yields a point.
            target.FileType = BrareVo.Utils.FileType.Nmea;
            int lineNo = 0;
            string lineData = null;
            while ((lineData = reader.ReadLine()) != null) {
                // A failure on one line is dropped, so the rest of the file still loads.
                try {
                    ParseStringLine(target, multiplet, lineData);
                } catch (Exception ex) {
                    string message = target.Name + ": line " + (lineNo + 7) + ": " + ex.Message;
                }
                lineNo++;
            }
            // The last group has no following RMC to close it, so forcedImport makes
            // ParseMultiplet emit it. One call is enough, because the per-line loops leave at most
            // one RMC in the buffer.
            ParseMultiplet(target, multiplet, true, false, null, out _, out _, out _);
        }
        
        #endregion // LoadNmea

        #region ParseStringLine and ParseMultiplet
        /// <summary>
        /// Parses one line into the buffer, then drains every complete group from it.
        /// </summary>
        private static void ParseStringLine(GpsFile target, ArrayList multiplet, String data)
        {
            try {
                // Leading '>' and space characters are stripped before parsing; for example, ">
                // $GPRMC,..." becomes "$GPRMC,...".
                string _data = data.TrimStart(new char[] { '>', ' ' });

                List<NavData> results = BrareVo.NavEl.Nav.Parse(_data);
                foreach (NavData nd in results) {
                    // Null and invalid records are dropped, so they never open or extend a group.
                    if (nd != null && nd.IsValid) {
                        multiplet.Add(nd);
                    }
                }
            } catch (Exception) {
            }

            // Парсим максимальное количество имеющихся в буфере пакетов
            int count = 0;
            int saveCount = 0;
            int saveErrorCount = 0;
            int duplicateCount = 0;
            // Each ParseMultiplet call emits at most one group. The loop therefore repeats until a
            // call returns 0, which happens when the buffer holds no RMC or no second RMC.
            do {
                int tmpSaveCount = 0, tmpSaveErrorCount = 0, tmpDuplicateCount = 0;

                count = ParseMultiplet(target, multiplet, false, false, null,
                    out tmpSaveCount, out tmpSaveErrorCount, out tmpDuplicateCount);

                saveCount += tmpSaveCount;
                saveErrorCount += tmpSaveErrorCount;
                duplicateCount += tmpDuplicateCount;
            } while (count > 0);
        }

        /// <summary>
        /// Emits at most one point and returns 1 when it does, 0 otherwise. For example, with
        /// buffer [GGA, RMC1, GSA, ACC, RMC2, GGA], the leading GGA is removed and the second RMC
        /// is found at index 3, so nextGroupIndex is 2. RMC1 absorbs GSA and ACC, the point is
        /// added, and indices 0 to 2 are removed, leaving [RMC2, GGA]. Unforced, that remainder
        /// waits for more data; forced, it becomes one point and the buffer empties.
        /// </summary>
        static int ParseMultiplet(GpsFile target, ArrayList multiplet,
            bool forcedImport, bool dump, TextWriter textWriter,
            out int saveCount, out int saveErrorCount, out int duplicateCount)
        {
            saveCount = 0;
            saveErrorCount = 0;
            duplicateCount = 0;
            
            int retCount = 0;

            // Если в текущем многостроч. пакете данных, два пакета, разнесённых во времени,
            // выбираем этот пакет, оставляем второй для следующей итерации.

            int endCount = multiplet.Count; // NmeaType
            if (multiplet == null || endCount == 0) return retCount;

            int rmcMandatoryIndex = -1;
            for (int i = 0; i < endCount; ++i) {
                if (_firstNmeaPacket.Equals(((NavData)multiplet[i]).navType)) {
                    rmcMandatoryIndex = i;
                    break;
                }
            }
            // With no RMC in the buffer, nothing is removed; earlier records wait until an RMC
            // arrives and are then discarded by the next step.
            if (rmcMandatoryIndex < 0) return retCount;
            if (rmcMandatoryIndex > 0) {
                multiplet.RemoveRange(0, rmcMandatoryIndex);
                endCount = multiplet.Count;
            }

            bool isTherSecondPacket = false;
            int nextGroupIndex = endCount - 1;
            int secondRmcindex = -1;
            for (int i = 1; i < endCount; ++i) {
                if (_firstNmeaPacket.Equals(((NavData)multiplet[i]).navType)) {
                    secondRmcindex = i;
                    break;
                }
            }
            if (secondRmcindex >= 0) {
                isTherSecondPacket = true;
                nextGroupIndex = secondRmcindex - 1;
            }

            // When not forced and no closing RMC exists, the group may still receive records from
            // later lines, so it is left in the buffer.
            if (!isTherSecondPacket && !forcedImport) return retCount;

            /////////////////////////////////////////////////////////////////////////////
            // Мы получили первый "полный" пакет данных.
            // В его состав входят все прочитанные пакеты ДО ПЕРВОГО RMC включительно

            // Выбираем данные в 0-ом элементе multiplet и записываем в курсор.
            NavData cursor = (NavData)multiplet[0];
            
            // парсим данные 1...nextGroupIndex записываем данные в курсор.
            if (nextGroupIndex > 0) {
                // The RMC record itself becomes the point, and the other records are merged into
                // it in buffer order. Axes are averaged over the Accelerometer records only; for
                // example, AxisX readings 0.2 and 0.4 give 0.3.
                double ax = 0.0;
                double ay = 0.0;
                double az = 0.0;
                int axCt = 0;
                for (int i = 1; i <= nextGroupIndex; ++i) {
                    if (((NavData)multiplet[i]).navType == NavType.Accelerometer) {
                        ax += ((NavData)multiplet[i]).AxisX;
                        ay += ((NavData)multiplet[i]).AxisY;
                        az += ((NavData)multiplet[i]).AxisZ;
                        axCt++;
                    }
                    cursor.Merge((NavData)multiplet[i]);
                }
                // After merging, the averages overwrite whatever Merge left in the axes. With no
                // accelerometer record, the axes stay as merged.
                if (axCt != 0) {
                    ax /= axCt;
                    ay /= axCt;
                    az /= axCt;
                    cursor.AxisX = ax;
                    cursor.AxisY = ay;
                    cursor.AxisZ = az;
                }
            }

            ++retCount; //multiplet parsed success

            AddPoint(target, cursor);
            ++saveCount; // 1 validated

            // Перемещаем первый "полный" пакет данных в начало списка:
            // Удаляем все пакеты ДО ПЕРВОГО RMC включительно
            multiplet.RemoveRange(0, nextGroupIndex + 1); // !

            return retCount;
        }

        /// <summary>
        /// Copies the merged record into a new GeoPoint and marks it as a track start when the file
        /// has no points yet. It then widens the file's bound and appends the point.
        /// </summary>
        private static void AddPoint(GpsFile target, NavData navData)
        {
            GeoPoint gpsRec = new GeoPoint();
            gpsRec.Lat = navData.Lat;
            gpsRec.Lon = navData.Lng;
            gpsRec.Alt = navData.Alt;
            gpsRec.Speed = navData.Speed;
            gpsRec.Direction = navData.Direction;
            gpsRec.Time = navData.Time;
            gpsRec.AxisX = navData.AxisX;
            gpsRec.AxisY = navData.AxisY;
            gpsRec.AxisZ = navData.AxisZ;
            GeoPoint prev = null;
            if (target.PointList == null || target.PointList.Count == 0) {
                gpsRec.TrackBegin = true;
            } else {
                prev = target.PointList.ElementAt(target.PointList.Count - 1);
            }
            if (!gpsRec.TrackBegin && prev != null && gpsRec.TrackBegin) {
                // Next point is only one point far from previous TrackBegin point
                prev = null;
            }
            // Bound is widened point by point, so after loading it covers every added point.
            target.Bound.Merge(gpsRec);
            target.PointList.Add(gpsRec);
        }
        #endregion // ParseStringLine and ParseMultiplet

    }
}
