/*
 * Unit tests for ResultSummaryProvider that replace its four query dependencies with Moq mocks and
 * check what it returns. The summary tests feed two ResultSummary rows through the mocked role and
 * result queries and check the document type of each row. The count tests cover three cases: an
 * invalid doctor code, a valid one and a lower-case one. The lower-case tests only pass if the
 * provider upper-cases the doctor code before it looks up roles.
 */
using System;
using System.Collections.Generic;
using Moq;
using Xunit;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;

namespace UnitTests
{
	public class ResultSummaryTests
	{
		/// <summary>
		/// These are loose mocks of the four interfaces the provider's constructor takes, and each
		/// test adds only the setups its own path needs.
		/// </summary>
		private readonly Mock<IDoctorQuery> mockDoctorQuery;
		private readonly Mock<IResultQuery> mockResultQuery;
		private readonly Mock<IResultDocumentQuery> mockResultDocQuery;
		private readonly Mock<IPatientQuery> mockPatientQuery;
		private readonly ResultSummary summary;
		private readonly List<ResultSummary> summaries;
		private readonly int DocID = 123456;
		private readonly int DocID2 = 7890123;
		private readonly string DoctorCode = "FP";
		private readonly string UserName = "TSAMPLE";
		/// <summary>
		/// GetDoctorRoles returns this list and the result query setups match it again, so the
		/// provider must hand on the same list it received.
		/// </summary>
		private readonly List<string> Roles = new List<string>() {"Administrator", "Doctor", "Administrator (Clinical)"};
		private readonly string DoctorCodeInvalid = "RR";
		private readonly int doctorResultCount = 10;
		private readonly string DoctorCodeLowercase = "fp";

		public ResultSummaryTests()
		{
			mockDoctorQuery = new Mock<IDoctorQuery>();
			mockResultQuery = new Mock<IResultQuery>();
			mockResultDocQuery = new Mock<IResultDocumentQuery>();
			mockPatientQuery = new Mock<IPatientQuery>();

			// The field is assigned twice and ends up referring to the second object, while the
			// list holds both: the first has only EdocID set and the second has only ImageDocID
			// set.
			summary = new ResultSummary
			{
				PatientID = 1001,
				EdocID = DocID,
				ImageDocID = null
			};
			summaries = new List<ResultSummary>() {summary};
			summary = new ResultSummary
			{
				PatientID = 1001,
				EdocID = null,
				ImageDocID = DocID2
			};
			summaries.Add(summary);
		}

		[Fact]
		public void TestResultSummary()
		{
			// Moq writes outval into the out argument, so the provider gets TSAMPLE as the user
			// name and must pass it, the roles, null and 10 to GetResultSummary for that setup to
			// match.
			string outval = UserName;
			mockResultQuery.Setup(x => x.GetResultSummary(UserName, Roles, null, 10)).Returns(summaries);
			mockDoctorQuery.Setup(x => x.GetDoctorRoles(DoctorCode, out outval)).Returns(Roles);

			var provider = new ResultSummaryProvider(mockDoctorQuery.Object, mockResultQuery.Object, mockResultDocQuery.Object, mockPatientQuery.Object);
			var data = provider.GetCurrentResultSummariesForDoctor(DoctorCode);
			// The test expects row order to be kept and each type to follow from which ID is set:
			// EdocID gives Result and ImageDocID gives DICOMImage.
			Assert.Equal(BlobFile.BlobFileType.Result, data[0].DocumentType);
			Assert.Equal(BlobFile.BlobFileType.DICOMImage, data[1].DocumentType);
		}

		[Fact]
		public void TestResultSummaryLowerCase()
		{
			string outval = UserName;
			mockResultQuery.Setup(x => x.GetResultSummary(UserName, Roles, null, 10)).Returns(summaries);
			mockDoctorQuery.Setup(x => x.GetDoctorRoles(DoctorCode, out outval)).Returns(Roles);

			var provider = new ResultSummaryProvider(mockDoctorQuery.Object, mockResultQuery.Object, mockResultDocQuery.Object, mockPatientQuery.Object);
			// The setups match only "FP", so this passes only if the provider upper-cases the code
			// before it queries.
			var data = provider.GetCurrentResultSummariesForDoctor(DoctorCode.ToLower());
			Assert.Equal(BlobFile.BlobFileType.Result, data[0].DocumentType);
			Assert.Equal(BlobFile.BlobFileType.DICOMImage, data[1].DocumentType);
		}

		[Fact]
		public void TestGetDoctorResultCountDoctorCodeInvalid()
		{
			// This is the only setup, and an invalid code is expected to yield a count of 0.
			mockDoctorQuery.Setup(x => x.IsValidDoctorID(DoctorCodeInvalid)).Returns(false);

			var provider = new ResultSummaryProvider(mockDoctorQuery.Object, mockResultQuery.Object, mockResultDocQuery.Object, mockPatientQuery.Object);
			var data = provider.GetDoctorResultCount(DoctorCodeInvalid);
			Assert.Equal(0, data);
		}

		[Fact]
		public void TestGetDoctorResultCountDoctorCodeValid()
		{
			string outval = UserName;
			mockDoctorQuery.Setup(x => x.IsValidDoctorID(DoctorCode)).Returns(true);
			mockDoctorQuery.Setup(x => x.GetDoctorRoles(DoctorCode, out outval)).Returns(Roles);
			mockResultQuery.Setup(x => x.GetDoctorResultCount(UserName, Roles)).Returns(doctorResultCount);

			var provider = new ResultSummaryProvider(mockDoctorQuery.Object, mockResultQuery.Object, mockResultDocQuery.Object, mockPatientQuery.Object);
			var data = provider.GetDoctorResultCount(DoctorCode);
			Assert.Equal(doctorResultCount, data);
		}

		[Fact]
		public void TestGetDoctorResultCountDoctorCodeLowercase()
		{
			string outval = UserName;
			// Validity is checked with the code as given, but roles are looked up with the
			// upper-cased code, as the provider is expected to do.
			mockDoctorQuery.Setup(x => x.IsValidDoctorID(DoctorCodeLowercase)).Returns(true);
			mockDoctorQuery.Setup(x => x.GetDoctorRoles(DoctorCodeLowercase.ToUpper(), out outval)).Returns(Roles);
			mockResultQuery.Setup(x => x.GetDoctorResultCount(UserName, Roles)).Returns(doctorResultCount);

			var provider = new ResultSummaryProvider(mockDoctorQuery.Object, mockResultQuery.Object, mockResultDocQuery.Object, mockPatientQuery.Object);
			var data = provider.GetDoctorResultCount(DoctorCodeLowercase);
			Assert.Equal(doctorResultCount, data);
		}
	}
}
