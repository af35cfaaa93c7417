/*
 * `OpenDatabase` loads the branch, default currency and date format into static settings. When the
 * finance database does not exist, it returns false with the server's error text. Opening replaces
 * the shared static connection even when it fails, so the final call reopens the right databases
 * for the tests that follow.
 */
using ra.ce.common;
using ra.ce.fin.finLib;
using Xunit;

namespace FinLib.Tests
{
    [Collection("db")]
    public class ModuleInterfaceTests
    {
        [Fact]
        public void OpenDatabaseLoadsTheBranchSettingsAndReportsAWrongDatabase()
        {
            clsModuleInterface module = new clsModuleInterface();
            Assert.True(module.OpenDatabase(DbFixture.Server, DbFixture.User, "", DbFixture.Databases[0], DbFixture.Databases[1], DbFixture.Databases[2], "HQ"), module.errMsg);
            Assert.Equal("HQ", Profile.pBranch);
            Assert.Equal("MYR", FinancialSetting.sDefaultCurr);
            Assert.Equal("dd/MM/yyyy", SystemSetting.DateFormat);

            clsModuleInterface wrong = new clsModuleInterface();
            Assert.False(wrong.OpenDatabase(DbFixture.Server, DbFixture.User, "", "finlib_no_such_db", DbFixture.Databases[1], DbFixture.Databases[2], "HQ"));
            Assert.Contains("does not exist", wrong.errMsg);
            Assert.True(module.OpenDatabase(DbFixture.Server, DbFixture.User, "", DbFixture.Databases[0], DbFixture.Databases[1], DbFixture.Databases[2], "HQ"));
        }
    }
}
