using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using WINAPP.Module;
using Xunit;

namespace WINAPP.Tests
{
    /// <summary>The criteria language that saved filters hold, evaluated against business objects.</summary>
    public class CriteriaLanguageTests
    {
        static bool Fits(string criteria, object target)
        {
            return CriteriaEditorHelper.GetCriteriaOperator(criteria, target.GetType(), null).Fit(target);
        }

        [Fact]
        public void CriteriaTextsSelectTheObjectsThatFit()
        {
            using (TestApp app = new TestApp())
            {
                ObjectSpace os = app.NewObjectSpace();
                Customer acme = new Customer(os.Session) { CustomerID = "C1", CustomerName = "Acme" };
                Project bridge = new Project(os.Session) { ProjectName = "Bridge", ReferenceNo = "REF-2010-7", Customer = acme, EstimatedCost = 1500, ConfirmDateTime = new DateTime(2010, 3, 5) };
                Project shed = new Project(os.Session) { ProjectName = "O'Brien shed", EstimatedCost = 999 };

                Assert.True(Fits("[ProjectName] = 'Bridge'", bridge));
                Assert.False(Fits("[ProjectName] <> 'Bridge'", bridge));
                Assert.True(Fits("[EstimatedCost] >= 1500 And [EstimatedCost] < 1500.5", bridge));
                Assert.True(Fits("[EstimatedCost] <= 999", shed));
                Assert.True(Fits("[Customer.CustomerName] = 'Acme' And [EstimatedCost] > 1000", bridge));
                Assert.False(Fits("[Customer.CustomerName] = 'Acme'", shed));
                Assert.True(Fits("[Customer] Is Null Or [ProjectName] = 'none'", shed));
                Assert.True(Fits("Not ([ProjectName] = 'Bridge') And [Customer] Is Null", shed));
                Assert.True(Fits("Contains([ReferenceNo], '2010') And StartsWith([ProjectName], 'Br') And EndsWith([ProjectName], 'ge')", bridge));
                Assert.False(Fits("Contains([ReferenceNo], '2010')", shed));
                Assert.True(Fits("StartsWith([ProjectName], 'O''Brien')", shed));
                Assert.True(Fits("[ConfirmDateTime] > #2010-03-04# And [ConfirmDateTime] < #2010-03-06#", bridge));
                Assert.True(Fits("([ProjectName] = 'x' Or [ProjectName] = 'Bridge') And True", bridge));
                Assert.Null(CriteriaEditorHelper.GetCriteriaOperator("", typeof(Project), os));
                Assert.Null(CriteriaEditorHelper.GetCriteriaOperator(null, typeof(Project), os));
                Assert.Throws<CriteriaParserException>(() => CriteriaOperator.Parse("[ProjectName] = "));
                Assert.Throws<CriteriaParserException>(() => CriteriaOperator.Parse("Contains([ProjectName], 'a'"));
                Assert.Throws<InvalidOperationException>(() => Fits("[NoSuchMember] = 1", bridge));
            }
        }
    }
}
