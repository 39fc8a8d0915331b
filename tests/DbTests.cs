using System;
using System.Data;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    public class DbTests
    {
        [Fact]
        public void Smoke()
        {
            TestDb.Run("IPD", "INSERT INTO ptinp (ChartNo, CkinDate, DuplicateNo, Ckoutreason) VALUES (?, ?, ?, ?)", "9001", DateTime.Today.ToShortDateString(), "1", "");
            DataTable t = TestDb.Query("IPD", "SELECT first 1 ChartNo, CkinDate FROM ptinp WHERE ChartNo = ? AND CkinDate = ? AND (Ckoutreason <= 0 or Ckoutreason = '' or Ckoutreason is null)", "9001", DateTime.Today.ToShortDateString());
            Assert.Equal(1, t.Rows.Count);
            TestDb.Run("HealthCare", "INSERT INTO VisitRecord (VisitNo, ChartNo, VisitDate) VALUES (@p0, @p1, @p2)", "77", "9001", DateTime.Now);
            DataTable v = TestDb.Query("HealthCare", "SELECT TOP 1 VisitNo, ChartNo FROM VisitRecord WHERE ChartNo = @p0 AND cast( convert(char(10),VisitDate,111) as datetime) = @p1", "9001", DateTime.Today.ToShortDateString());
            Assert.Equal(1, v.Rows.Count);
            Assert.Equal(9001, Convert.ToInt32(v.Rows[0]["ChartNo"]));
        }
    }
}
