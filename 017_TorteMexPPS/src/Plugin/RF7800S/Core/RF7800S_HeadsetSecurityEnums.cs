/*
 * Defines the value sets for headset security and audio settings, with System.ComponentModel
 * Description attributes giving display text for members that have them. Most enums set no
 * explicit values, so members number from 0 in declaration order and the first member is each
 * type's default; inserting or reordering members changes what any stored integer maps to. NoFlags
 * and ECCM are marked Flags, and NoFlags and FLAG_MIN_SIZE set explicit values.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;


namespace TorteMex.PPS.Plugin.RF7800S.Core
{
		/// <summary>
		/// AN_PRC150_HSD7035 is value 0, so it is the default station type.
		/// </summary>
		public enum STATION_TYPE
		{
			[Description("AN/PRC150 HSD7035 Headset")]
			AN_PRC150_HSD7035,
			[Description("AN/PRC152 HSD7028 Headset")]		
			AN_PRC152_HSD7028,
		}

		public enum HSD7028_MODES
		{
			[Description("Mode A")]
			A,
			[Description("Mode B")]
			B,
			[Description("Mode C")]
			C,
			[Description("Mode D")]
			D,
			[Description("Mode E")]
			E,
		}

		/// <summary>
		/// Neither member has a Description, so only the identifiers A and B name them.
		/// </summary>
		public enum HSD7028_DAC
		{
			A,
			B,
		}

		public enum HSD7028_MICROPHONE_MODE
		{
			[Description("On Demand")]
			Demand,
			On,
		}


		public enum HSD7035_MODES
		{
			[Description("Mode A")]
			A,
			[Description("Mode B")]
			B,
			[Description("Mode C")]
			C,
			[Description("Mode D")]
			D,
		}

		public enum PORT_A_SINAD
		{
			[Description("Factory SINAD 12 dB")]
			DB_12,
			[Description("Factory SINAD 16 dB")]
			DB_16,
		}

		public enum HSD7035_MODE_CHANGE
		{
			[Description("Disabled")]
			Disabled,

			[Description("Enabled")]
			Enabled,
		}

		/// <summary>
		/// Null is value 0 and so the default; it is the only member with a Description.
		/// </summary>
		public enum MODULATION
		{
			[Description("Null (VINSON only)")]
			Null,
			CVSD64,
			CVSD16,
		}

		/// <summary>
		/// Disabled is value 0, so an unset value reads as Disabled.
		/// </summary>
		public enum LOW_CLOCK
		{
			[Description("Disabled")]
			Disabled,
			[Description("9.6 kHz")]
			kHz9_6,
			[Description("4.8 kHz")]
			kHz4_8,
			[Description("3.2 kHz")]
			kHz3_2,
		}

		public enum PORT_B_BACKGROUND_SINAD
		{
			[Description("Factory BKGND 8 dB")]
			DB_8,
			[Description("3 dB increment, MAX 20 dB")]
			DB_3_MAX_20,
		}

		public enum REQUIRE_PORT_A
		{
			[Description("Not Required")]
			NOT_REQ,
			[Description("Required")]
			REQD,
		}

		public enum PORT_A_TIMING
		{
			[Description("Multiplex")]
			MULT,
			[Description("WCP Offset")]
			WCP,
			[Description("Fixed")]
			FIXED,
			[Description("WCP Blanking")]
			WCP_PLUS,
		}

		public enum GAP
		{
			[Description("50 mS")]
			mS_50,
			[Description("100 mS")]
			mS_100,
		}

		public enum MIC
		{
			[Description("Internal")]
			INTERNAL,
			[Description("External")]
			EXTERNAL,
		}

		public enum PORT_A_SMOOTHING
		{
			[Description("Factory 4kHz")]
			BW_4KHZ,
			[Description("3 kHz")]
			BW_3KHZ,
		}

		public enum AGC
		{
			[Description("20% Decay rate")]
			DISABLED,
			[Description("10% Decay rate")]
			ENABLED,
		}

		public enum SUB_BLOCK
		{
			[Description("Disabled")]
			Disabled,
			[Description("Enabled")]
			Enabled,
		}

		public enum PORT_B_AGC
		{
			[Description("5% Decay Rate")]
			ON,
			[Description("20% Decay rate")]
			OFF,
		}

		/// <summary>
		/// NEVER is value 0 and therefore the default squelch setting.
		/// </summary>
		public enum PORT_B_SQUELCH
		{
			[Description("Never")]
			NEVER,
			[Description("20 dB (VINSON only)")]
			DB_20,
			[Description("25 dB")]
			DB_25,
		}

		public enum POST_PROCESSING
		{
			Lowpass3_4_kHz,
			Lowpass2_5_kHz,
		}

		public enum DAC_MUTING
		{
			Off,
			On,
		}

		public enum LOW_CLOCK_SELECT
		{
			[Description("7.5 kHz (5B Only)")]
		clock7_5,
			[Description("6.75 kHz (5B Only)")]
		clock6_75,
			[Description("6.0 kHz (5B Only)")]
		clock6_0,
			[Description("4.5 kHz (5B Only)")]
		clock4_5,
		}

		public enum DESKEW_DELAY
		{
			Default,
			From_0_to_90ms,
		}

		public enum LOW_CLOCK_SUBBLOCK
		{
			[Description("1 dB - Disabled")]
			Slot4_RSV420,
			[Description("2 dB")]
			Slot13,
			[Description("3 dB")]
			Slot25,
			[Description("1 dB - Enabled")]
			Slot29
		}

		public enum GO_CONTROL
		{
			[Description("Switch B")]
			SWITCH_B,
			RECONFIG,
		}

		/// <summary>
		/// Non_Text is -1, which has every bit set, so a bitwise test such as HasFlag(PPSFlag) on
		/// it is true; the other three use bits 0, 1 and 2 and combine, e.g. PPSFlag | PhonebkIndex
		/// is 5.
		/// </summary>
		[Flags]
		public enum NoFlags
		{
			[Description("NonText")]
			Non_Text = -1,  
			[Description("PPS Flag")]
			PPSFlag = 0x01,         //1
			[Description("Number Tag")]
			NumberTag = 0x02,       //2
			[Description("Phonebk Index")]
			PhonebkIndex = 0x04,    //4
		}

		/// <summary>
		/// Blocks5 is declared first but has value 3, while Blocks1 has 0, so
		/// default(FLAG_MIN_SIZE) is Blocks1 and casting 1 or 2 gives an unnamed value.
		/// </summary>
		public enum FLAG_MIN_SIZE
		{
			[Description("5 Blocks")]
			Blocks5 = 3,
			[Description("1 Block")]
			Blocks1 = 0,
		}

		public enum GOQ
		{ 
			ONE,
			TWO,
		}

		public enum USBCom
		{
		}

		public enum CUEING
		{
			[Description("Silent")]
			T_SILENT,
			[Description("Audible")]
			T_AUDIBLE,
		}

		public enum SSTOTS
		{
			[Description("Off")]
			OFF,
			[Description("Auto")]
			AUTO_M,
			[Description("Manual")]
			MANUAL_M,
		}

		public enum ANTENNA
		{
			[Description("Omni")]
			Omni_A,
			[Description("Directional")]
			Directional_A,
		}

		/// <summary>
		/// Values are implicit, so DWELL is 0 and RESYNC is 1.
		/// </summary>
		[Flags]
		public enum ECCM
		{
			DWELL,
			RESYNC,
		}

		public enum BACKGROUND
		{
			[Description("No Beacons")]
			No_Beacons_B,
			[Description("Beacons")]
			Beacons_B,
		}

		public enum COMPATABILITY
		{
			[Description("Enable")]
			Enable_C,
			[Description("Disable")]
			Disable_C,
		}

		public enum WAVEFORM
		{
			[Description("2400 bps Waveform")]
			WF_2400,
			[Description("2400 bps Modem")]
			M_2400,
			[Description("600 bps Modem")]
			M_600,
			[Description("RF-3000 Waveform")]
			FS_5K,
		}

		public enum TYPES
		{
			APCO_25,
			NATO_STANAG_4535,
		}

		/// <summary>
		/// SLOT_1 has value 0, so each slot's value is one less than its number, e.g. SLOT_14 is
		/// 13.
		/// </summary>
		public enum DES_KEY_SLOT
		{
			SLOT_1,
			SLOT_2,
			SLOT_3,
			SLOT_4,
			SLOT_5,
			SLOT_6,
			SLOT_7,
			SLOT_8,
			SLOT_9,
			SLOT_10,
			SLOT_11,
			SLOT_12,
			SLOT_13,
			SLOT_14,
		}

		public enum HSD7028_PORT_B_BACKGROUND_SINAD
		{
			[Description("Factory BKGND 8dB")]
			BACKGROUND,
			[Description("MAX 19dB")]
			MAX_19,
		}
}
