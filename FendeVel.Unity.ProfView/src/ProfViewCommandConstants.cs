/*
 * Names the integer codes for the viewer's view modes and commands as compile-time constants,
 * grouped by a view-mode block and a command block, with no logic or state.
 */
namespace FendeVel.Unity.ProfView
{
    /// <summary>
    /// Holds only const fields, so each value is copied into any calling assembly when that
    /// assembly is compiled; changing a value means rebuilding those callers too.
    /// </summary>
    public class ProfViewCommandConstants
    {
        ///
        /// View Mode constants
        ///
        public const int ProfViewViewModeTable = 0;
        /// <summary>
        /// The view modes take consecutive values 0, 1 and 2, starting from Table at 0.
        /// </summary>
        public const int ProfViewViewModeCategory = 1;
        public const int ProfViewViewModeRDA = 2;


        ///
        /// Command constants
        ///
        public const int ProfViewCmdExport = 0x8006;
        /// <summary>
        /// Print sits at 0xe107, outside the 0x80xx band that most of the other commands share.
        /// </summary>
        public const int ProfViewCmdPrint = 0xe107;
        public const int ProfViewCmdOptions = 0x8003;
        public const int ProfViewCmdDeleteTableNote = 0x8038;
        public const int ProfViewCmdDeleteFieldNote = 0x8039;
        public const int ProfViewCmdDeleteHistory = 0x8048;
        public const int ProfViewCmdShowTasks = 0x802a;
        public const int ProfViewCmdShowTables = 0x801c;
        public const int ProfViewCmdShowCategories = 0x8084;
        public const int ProfViewCmdShowRDA = 0x8086;
        public const int ProfViewCmdFilter = 0x8040;
        public const int ProfViewCmdCancelFilter = 0x8042;
        public const int ProfViewCmdRefreshColl = 0x8088;
        public const int ProfViewCmdInsertTableNote = 0x8032;
        public const int ProfViewCmdInsertFieldNote = 0x8033;
        public const int ProfViewCmdInsertRDA = 0x807c;
        public const int ProfViewCmdAlertSummary = 0x803d;
        public const int ProfViewCmdPKFKAnalysis = 0x8049;
        public const int ProfViewCmdCreateJob = 0x8026;
        public const int ProfViewCmdCreateParseDefn = 0x8052;
        /// <summary>
        /// The task-adding commands from Stdzn through GeoCode run consecutively from 0x801d to
        /// 0x8024, and MoreTasks follows directly at 0x8025.
        /// </summary>
        public const int ProfViewCmdAddStdznTask = 0x801d;
        public const int ProfViewCmdAddMatchTask = 0x801e;
        public const int ProfViewCmdAddParseTask = 0x801f;
        public const int ProfViewCmdAddAddrVerTask = 0x8020;
        public const int ProfViewCmdAddCaseTask = 0x8021;
        public const int ProfViewCmdAddGenderTask = 0x8022;
        public const int ProfViewCmdAddIdentTask = 0x8023;
        public const int ProfViewCmdAddGeoCodeTask = 0x8024;
        /// <summary>
        /// AreaCode, Phone and County form a second consecutive run, 0x8034 to 0x8036.
        /// </summary>
        public const int ProfViewCmdAddAreaCodeTask = 0x8034;
        public const int ProfViewCmdAddPhoneTask = 0x8035;
        public const int ProfViewCmdAddCountyTask = 0x8036;
        public const int ProfViewCmdMoreTasks = 0x8025;
        public const int ProfViewCmdSchemeBuilder = 0x8019;
        /// <summary>
        /// FirstColl and LastColl span 0xc350 to 0xc737, which is 50000 to 50999 in decimal, a
        /// block of 1000 values counted inclusively.
        /// </summary>
        public const int ProfViewCmdFirstColl = 0xc350;
        public const int ProfViewCmdLastColl = 0xc737;
        public const int ProfViewCmdShowLog = 0x800f;
        public const int ProfViewCmdManageNotes = 0x8046;
    }
}
