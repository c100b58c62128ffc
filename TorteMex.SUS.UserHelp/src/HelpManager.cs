/*
 * Maps screen-level help topics to keyword strings and opens the matching entry of a localized
 * compiled HTML Help file. Screens set the static HelpPage property to the current topic, and the
 * setter keeps it only if the table built by the static constructor has a keyword for it. ShowHelp
 * later reads that stored topic, looks up its keyword and asks Windows Forms Help to open the
 * file's keyword index there. All state is static and shared across the application.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TorteMex.SUS.Utility;
using System.Globalization;

namespace TorteMex.SUS.UserHelp {
	public class HelpManager {

		/// <summary>
		/// Members from overview to ALERT take the numbers 0 to 24, and the aliases below reuse
		/// those numbers, so RadioFillScreen equals fill_radio and finds the same keyword.
		/// </summary>
		public enum HelpPages : int {
			overview,
			quickstart,
			main_menu,
			positions_menu,
			messaging_menu,
			tools_menu,
			status_menu,
			status_bar,
			prefs_general,
			prefs_positions,
			prefs_messaging,
			test_radio,
			fill_radio,
			update_sounds,
			update_software,
			privileged_mode,
			config_editor,
			nets,
			station_type,
			callsign,
			keys,
			general_operation,
			diagnostics,
			networking,
			ALERT,

			// Names that the SUS screens use for the pages above.
			SusMainMenuHelpPage = main_menu,
			Positions = positions_menu,
			Messaging = messaging_menu,
			Tools_MenuScreen = tools_menu,
			StatusScreenHelpPage = status_menu,
			RECEIVER_TESTS = test_radio,
			RadioFillScreen = fill_radio,
			UpdateSoundsScreen = update_sounds,
			UpdateFirmwareScreen = update_software,
			PrivilegedModePasswordModificationScreen = privileged_mode
		}

		private static readonly string keyword_main = "Main_Contents";
		private static readonly string keyword_overview = "SPR Overview";
		private static readonly string keyword_quickstart = "Quick Start";
		private static readonly string keyword_main_menu = "Main Menu";
		private static readonly string keyword_positions_menu = "Positions";
		private static readonly string keyword_messaging_menu = "Messaging";
		private static readonly string keyword_tools_menu = "Tools";
		private static readonly string keyword_status_menu = "Status";
		private static readonly string keyword_status_bar = "Radio Status Bar";
		private static readonly string keyword_prefs_general = "General Preferences";
		private static readonly string keyword_prefs_positions = "Positions Preferences";
		private static readonly string keyword_prefs_messaging = "Messaging Preferences";
		private static readonly string keyword_test_radio = "Test Radio";
		private static readonly string keyword_fill_radio = "Radio Fill";
		private static readonly string keyword_update_sounds = "Update Sounds";
		private static readonly string keyword_update_software = "Update Software";
		private static readonly string keyword_privileged_mode = "Privileged Mode";
		private static readonly string keyword_config_editor = "Radio Configuration";
		private static readonly string keyword_nets = "Nets Editor";
		private static readonly string keyword_station_type = "Station Type Editor";
		private static readonly string keyword_callsign = "Role Editor";
		private static readonly string keyword_keys = "Key Editor";
		private static readonly string helpPath = "\\windows";
		private static readonly string helpFile = "SUSHelp";

		/// <summary>
		/// Keyed by topic; general_operation, diagnostics, networking and ALERT get no entry, so
		/// setting HelpPage to any of them stores overview instead.
		/// </summary>
		private static Dictionary<HelpPages, String> dictKeywordToString;
		/// <summary>
		/// Starts at overview, which has a keyword, so ShowHelp can run before any screen sets a
		/// page.
		/// </summary>
		private static HelpPages helpPage = HelpPages.overview;
		public static HelpPages HelpPage {
			set {
				// Keeping only mapped topics ensures helpPage is always a key the lookup in
				// ShowHelp can find; unmapped values, including casts of numbers outside the enum,
				// fall back to overview without a log entry.
				if (dictKeywordToString.ContainsKey(value)) {
					helpPage = value;
					Logger.Log(LogLevel.DEBUG, "New help page: " + dictKeywordToString[helpPage]);
				}
				else
					helpPage = HelpPages.overview;
			}
			get { return helpPage; }
		}

		public static void ShowHelp() {
			// The two-letter UI language code picks the file, so with an English UI culture this
			// becomes SUSHelp_en.chm in the application folder; the culture's region plays no
			// part.
			string helpFilePath = ApplicationHelper.ApplicationPath + System.IO.Path.DirectorySeparatorChar + helpFile + "_" + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + ".chm";
			string keyword = dictKeywordToString[helpPage];
			// HelpNavigator.KeywordIndex opens the file's index at the keyword rather than at a
			// fixed topic page, with no parent control given.
			Help.ShowHelp(null, helpFilePath, HelpNavigator.KeywordIndex, keyword);
		}

		/// <summary>
		/// Runs once before the first use of any static member, so the table exists before the
		/// HelpPage setter or ShowHelp reads it; entry order does not matter because each is keyed
		/// by topic.
		/// </summary>
		static HelpManager() {
			// Definitions
			dictKeywordToString = new Dictionary<HelpPages, string>();

			dictKeywordToString[HelpPages.overview] = keyword_overview;
			dictKeywordToString[HelpPages.quickstart] = keyword_quickstart;
			dictKeywordToString[HelpPages.main_menu] = keyword_main_menu;
			dictKeywordToString[HelpPages.status_bar] = keyword_status_bar;
			dictKeywordToString[HelpPages.positions_menu] = keyword_positions_menu;
			dictKeywordToString[HelpPages.messaging_menu] = keyword_messaging_menu;
			dictKeywordToString[HelpPages.tools_menu] = keyword_tools_menu;
			dictKeywordToString[HelpPages.prefs_general] = keyword_prefs_general;
			dictKeywordToString[HelpPages.prefs_positions] = keyword_prefs_positions;
			dictKeywordToString[HelpPages.prefs_messaging] = keyword_prefs_messaging;
			dictKeywordToString[HelpPages.test_radio] = keyword_test_radio;
			dictKeywordToString[HelpPages.fill_radio] = keyword_fill_radio;
			dictKeywordToString[HelpPages.update_sounds] = keyword_update_sounds;
			dictKeywordToString[HelpPages.update_software] = keyword_update_software;
			dictKeywordToString[HelpPages.privileged_mode] = keyword_privileged_mode;
			dictKeywordToString[HelpPages.status_menu] = keyword_status_menu;
			dictKeywordToString[HelpPages.config_editor] = keyword_config_editor;
			dictKeywordToString[HelpPages.nets] = keyword_nets;
			dictKeywordToString[HelpPages.station_type] = keyword_station_type;
			dictKeywordToString[HelpPages.callsign] = keyword_callsign;
			dictKeywordToString[HelpPages.keys] = keyword_keys;
		}
	}
}
