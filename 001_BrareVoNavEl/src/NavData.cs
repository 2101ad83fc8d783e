/*
 * Holds one navigation fix from a tracking terminal, with device-specific extras, as public
 * fields. Merge folds a second record into this one: fields still at their default (zero, empty,
 * null or Unknown) take the other record's value, Gelix I/O flags and alarm bits are ORed,
 * accelerometer axes are averaged, and validity flags are ANDed. GetId picks a device identifier
 * from GelixID or IMEI. The enums classify terminal, message type, fix quality and device states.
 */
using System;

namespace BrareVo.NavEl
{
	public class NavData
	{
		public NavData ()
		{
		}
		
		public NavType navType;
		public TerminalType TerminalType;
		public DateTime Time = new DateTime();
		public NavQuality Quality = NavQuality.Unknown;
		public bool IsValid;
		public double Lat;
		public double Lng;
		public double Alt;
		public double Speed;
		public double Direction;
		public double Battery;
		public double MagneticDeclination;
		public double HDOP;
		public double VDOP;
		public double PDOP;
		public double HMET;
		public int SatellitesInUse;
		public int SatellitesInView;
		public string GelixID = "";
		public long GelixRecordID;
		public bool GelixNewRecord;
		public GelixStartFlag GelixFlag = GelixStartFlag.Unknown;
		public bool GelixIO0;
		public bool GelixIO1;
		public bool GelixIO2;
		public bool GelixIO3;
		public int GelixAlarm;
		public double GelixA1;
		public double GelixA2;
		public double GelixA3;
		public double GelixA4;
		public string GelixTS = "";
		public double GelixLLS;
		public int GelixC1;
		public int GelixC2;
		public int GelixC3;
		public int GelixC4;
		public double AxisX;
		public double AxisY;
		public double AxisZ;
		public string IMEI = "";
		public GlobalSatStatus GlobalSatStatus;
		public GlobalSatGPSFix GlobalSatGPSFix;
		public byte[] Photo;
		public byte[] CheckSum = new byte[2];
		public bool IsCheckSum;
		public string error;

		/// <summary>
		/// This record's own value wins wherever it is set. Zero counts as missing, so a real zero
		/// latitude or speed is replaced by the other record's value. For example, Speed 0 merged
		/// with data.Speed 12 gives 12.
		/// </summary>
		public void Merge(NavData data)
		{
			// A default DateTime marks the time as unset.
			if (new DateTime().Equals(Time))
				Time = data.Time;
			
			if (Lat == 0)
				Lat = data.Lat;
			if (Lng == 0)
				Lng = data.Lng;
			if (Alt == 0)
				Alt = data.Alt;
			if (Speed == 0)
				Speed = data.Speed;
			if (Direction == 0)
				Direction = data.Direction;
			if (Battery == 0)
				Battery = data.Battery;
			if (MagneticDeclination == 0)
				MagneticDeclination = data.MagneticDeclination;
			if (HDOP == 0)
				HDOP = data.HDOP;
			if (VDOP == 0)
				VDOP = data.VDOP;
			if (PDOP == 0)
				PDOP = data.PDOP;
			if (HMET == 0)
				HMET = data.HMET;

			if (NavQuality.Unknown.Equals(Quality))
				Quality = data.Quality;

			// The field starts as Unknown because Unknown is the enum's first (zero) member.
			if (TerminalType.Unknown.Equals(TerminalType))
				TerminalType = data.TerminalType;
			
			if (SatellitesInUse == 0)
				SatellitesInUse = data.SatellitesInUse;
			if (SatellitesInView == 0)
				SatellitesInView = data.SatellitesInView;

			// Gelix fields are merged only when the incoming record's navType is GelixPGIO or
			// GelixHEX. This record's own navType is neither checked nor changed.
			if (NavType.GelixPGIO.Equals(data.navType) || NavType.GelixHEX.Equals(data.navType))
			{
				if (GelixID == null || "".Equals(GelixID))
					GelixID = data.GelixID;
				if (GelixStartFlag.Unknown.Equals(GelixFlag))
					GelixFlag = data.GelixFlag;
				if (GelixRecordID == 0)
					GelixRecordID = data.GelixRecordID;
				// The I/O flags are sticky: each ends up true if either record had it set.
				GelixIO0 = GelixIO0 || data.GelixIO0;
				GelixIO1 = GelixIO1 || data.GelixIO1;
				GelixIO2 = GelixIO2 || data.GelixIO2;
				GelixIO3 = GelixIO3 || data.GelixIO3;
				// Alarm bits are combined, so alarms 1 and 4 give 5.
				GelixAlarm |= data.GelixAlarm;
				if (GelixA1 == 0)
					GelixA1 = data.GelixA1;
				if (GelixA2 == 0)
					GelixA2 = data.GelixA2;
				if (GelixA3 == 0)
					GelixA3 = data.GelixA3;
				if (GelixA4 == 0)
					GelixA4 = data.GelixA4;
				if (GelixTS == null || "".Equals(GelixTS))
					GelixTS = data.GelixTS;
				if (GelixLLS == 0)
					GelixLLS = data.GelixLLS;
				if (GelixC1 == 0)
					GelixC1 = data.GelixC1;
				if (GelixC2 == 0)
					GelixC2 = data.GelixC2;
				if (GelixC3 == 0)
					GelixC3 = data.GelixC3;
				if (GelixC4 == 0)
					GelixC4 = data.GelixC4;
				// Unlike the other fields, this one is always taken from the incoming record.
				GelixNewRecord = data.GelixNewRecord;
			}
			
			if (IMEI == null || "".Equals(IMEI))
				IMEI = data.IMEI;

			if (Photo == null)
				Photo = data.Photo;

			// When both records have a nonzero value the two are averaged, so 2 and 4 give 3. When
			// only one is nonzero, that value is kept.
			if (AxisX == 0)
				AxisX = data.AxisX;
			else
				AxisX = data.AxisX==0 ? AxisX : (AxisX+data.AxisX) / 2;
			if (AxisY == 0)
				AxisY = data.AxisY;
			else
				AxisY = data.AxisY==0 ? AxisY : (AxisY+data.AxisY) / 2;
			if (AxisZ == 0)
				AxisZ = data.AxisZ;
			else
				AxisZ = data.AxisZ==0 ? AxisZ : (AxisZ+data.AxisZ) / 2;
			
			// The merged record counts as valid only if both records were. Because IsValid starts
			// false, a new record stays invalid after any merge.
			IsCheckSum = IsCheckSum && data.IsCheckSum;
			IsValid = IsValid && data.IsValid;
		}

		/// <summary>
		/// Prefers GelixID over IMEI and returns null when both are null or empty.
		/// </summary>
		public string GetId()
		{
			string Id = null;
			
			if (GelixID != null && GelixID != "")
				Id = GelixID;
			else
				if (IMEI != null && IMEI != "")
					Id = IMEI;
			
			return Id;
		}
	}

	public enum TerminalType
	{
		Unknown,
		Gelix1,
		Gelix2,
		Falcom,
		BenefonTrackBox,
		MTA7001,
		GlobalSatTR,
		MobileTracker
	}
	
	public enum NavType
	{
		Unknown,
		nmeaGPGGA,
		nmeaGPRMC,
		GelixPGID,
		GelixPGIO,
		GelixHEX,
		GlobalSatTR,
		Photo,
		AstraServisGPSbySMS,
		MobileTracker1,
		Autoscan,
		Accelerometer
	}

	public enum NavQuality
	{
		Invalid,
		GPS,
		DGPS,
		PPS,
		RealTimeKinematic,
		FloatRTK,
		Estimated,
		ManualInput,
		Simulation,
		Unknown
	}
	
	public enum GelixStartFlag {Power, Watchdog, Reset, Unknown};
	
	public enum GlobalSatStatus {ImmediateReport, PeriodReport, StopConnect, StopConnectAndSetPeriodReport}
	public enum GlobalSatGPSFix {FixNotAvailable, GPS_2D_Fix, GPS_3D_Fix}
}
