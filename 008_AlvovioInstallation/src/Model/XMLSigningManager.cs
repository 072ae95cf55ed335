/*
 * Verifies XML signatures and shows certificate details. VerifyXmlFileSignature checks the first
 * Signature element against the first embedded certificate. It then builds a chain from all
 * embedded certificates and can require an accepted organization name. ExtractCNNames and
 * IndexOfOutsideQuotes parse subject names while respecting quoted commas.
 * ShowCertificateDetailsDialog passes a certificate handle to the native CryptUI viewer.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Brareza.Diagnostics.Logging;
using Microsoft.Win32;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.Model
{
	public class XMLSigningManager
	{
		public const int CRYPTUI_DISABLE_ADDTOSTORE = 0x00000010;

		/// <summary>
		/// Native certificate viewer; SetLastError lets a failure code be read after a false
		/// return.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("CryptUI.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern bool CryptUIDlgViewCertificate(ref CRYPTUI_VIEWCERTIFICATE_STRUCT pCertViewInfo, ref bool pfPropertiesChanged);

		/// <summary>
		/// Sequential layout keeps the managed fields in the order the native structure expects.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		public struct CRYPTUI_VIEWCERTIFICATE_STRUCT
		{
			public Int32 dwSize;
			public IntPtr hwndParent;
			public Int32 dwFlags;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			public String szTitle;
			public IntPtr pCertContext;
			public IntPtr rgszPurposes;
			public Int32 cPurposes;
			public IntPtr pCryptProviderData;
			public Boolean fpCryptProviderDataTrustedUsage;
			public Int32 idxSigner;
			public Int32 idxCert;
			public Boolean fCounterSigner;
			public Int32 idxCounterSigner;
			public Int32 cStores;
			public IntPtr rghStores;
			public Int32 cPropSheetPages;
			public IntPtr rgPropSheetPages;
			public Int32 nStartPage;
		}

		/// <summary>
		/// A null certificate shows nothing, and exceptions from the native call are logged rather
		/// than rethrown.
		/// </summary>
		internal static void ShowCertificateDetailsDialog(X509Certificate2 cert)
		{
			if (cert == null)
			{
				return;
			}

			try
			{
				CRYPTUI_VIEWCERTIFICATE_STRUCT certVew = new CRYPTUI_VIEWCERTIFICATE_STRUCT();
				certVew.dwSize = System.Runtime.InteropServices.Marshal.SizeOf(certVew);
				// The handle belongs to cert, so cert must not be disposed before the call
				// returns.
				certVew.pCertContext = cert.Handle;
				certVew.szTitle = UIStrings.CertificateDetailsCaption;
				certVew.dwFlags = CRYPTUI_DISABLE_ADDTOSTORE; // hide "install certificate" button
				certVew.nStartPage = 0;
				bool propertiesChanged = false;
				XMLSigningManager.CryptUIDlgViewCertificate(ref certVew, ref propertiesChanged); //show dialog

			}
			catch (Exception ex)
			{
				EventLog.ReportException("Failed to display certificate information dialog.", ex);
			}
		}


		/// <summary>
		/// signingCertificate can be set even when a failure code is returned. Missing elements or
		/// any exception give kNoSignature, and a bad signature gives kSignedCorruptedXML. Chain
		/// errors other than time errors give kSignedInvalidCert, and a missing accepted name gives
		/// kSignedValidCert.
		/// </summary>
		internal static XMLSignatureProblem VerifyXmlFileSignature(XmlDocument xmlDocument, bool validateSymcCert, out X509Certificate2 signingCertificate)
		{
			signingCertificate = null;

			try
			{
				SignedXml signedXml;
				using (PerformanceLogger.Start("Create signed Xml"))
				{
					signedXml = new SignedXml(xmlDocument); //The XmlDocument object must contain a signed SignedXml object. 
				}
				// Only the first Signature element in document order is loaded and verified.
				XmlNodeList nodeList = xmlDocument.GetElementsByTagName("Signature");
				if (nodeList.Count == 0)
				{
					LogActivity.ReportWarning(string.Format("Failed to get signature."));
					return XMLSignatureProblem.kNoSignature;
				}

				using (PerformanceLogger.Start("Load signed Xml"))
				{
					signedXml.LoadXml((XmlElement)nodeList[0]); //Loads the passed XML representation into the SignedXml object
				}
				// Certificates are gathered from the whole document, and the first one is taken as
				// the signer.
				XmlNodeList x509Data = xmlDocument.GetElementsByTagName("X509Certificate");
				if (x509Data.Count == 0)
				{
					LogActivity.ReportWarning(string.Format("Failed to get certificate information from XML."));
					return XMLSignatureProblem.kNoSignature;
				}
				// Malformed base64 throws here, and the catch below turns it into kNoSignature.
				signingCertificate = new X509Certificate2(Convert.FromBase64String(x509Data[0].InnerXml));

				using (PerformanceLogger.Start("Check signature"))
				{
					// Passing true checks only the signature value, so certificate trust is judged
					// by the chain built below.
					if (!signedXml.CheckSignature(signingCertificate, true)) //Verifies the signature of a SignedXml object against the signing certificate
					{
						LogActivity.ReportError(string.Format("Signature validation failed, corrupted XML file."));
						return XMLSignatureProblem.kSignedCorruptedXML;
					}
				}
				// Every embedded certificate, the signer included, goes into the extra store, so
				// intermediates need not be installed locally.
				X509Certificate2Collection certificates = new X509Certificate2Collection();
				foreach (XmlNode node in x509Data)
				{
					certificates.Add(new X509Certificate2(Convert.FromBase64String(node.InnerXml)));
				}

				// Revocation is not checked, and the decision rests on ChainStatus rather than on
				// the result of Build.
				X509Chain chain = new X509Chain
				{
					ChainPolicy =
					{
						RevocationMode = X509RevocationMode.NoCheck,
						RevocationFlag = X509RevocationFlag.EntireChain,
						VerificationFlags = X509VerificationFlags.AllFlags
					}
				};
				chain.ChainPolicy.ExtraStore.AddRange(certificates);
				chain.Build(signingCertificate);
				// Only NotTimeValid and NotTimeNested are tolerated; {NotTimeValid} passes, but
				// {NotTimeValid, UntrustedRoot} logs UntrustedRoot and returns kSignedInvalidCert.
				if (chain.ChainStatus.Length > 0)
				{
					bool ignoreCertTimeIssues = false;
					foreach (X509ChainStatus chainStatus in chain.ChainStatus)
					{
						if ((chainStatus.Status != X509ChainStatusFlags.NotTimeValid) && chainStatus.Status != X509ChainStatusFlags.NotTimeNested)
						{
							ignoreCertTimeIssues = true;
							LogActivity.ReportWarning(string.Format("Failed to validate signing certificate. Error: {0}", chainStatus.Status.ToString() + " - " + chainStatus.StatusInformation));
						}
					}
					if (ignoreCertTimeIssues)
						return XMLSignatureProblem.kSignedInvalidCert;
				}
				// With false, any signer whose chain passed is accepted.
				if (validateSymcCert == false)
				{
					return XMLSignatureProblem.kSignatureOK;
				}
				////////////// Alvovio specific verification /////////////////
				X509Certificate2 signingCa = certificates[certificates.Count - 1];
				// The last embedded certificate gives its OU and O values only if its thumbprint
				// appears in the built chain, while the signer always gives its O values.
				List<string> rootCertNames = new List<string>();
				if (IsChainElement(chain, signingCa))
				{
					rootCertNames.AddRange(ExtractCNNames(signingCa.Subject, "OU=", ",", null));
					rootCertNames.AddRange(ExtractCNNames(signingCa.Subject, "O=", ",", null));
				}
				rootCertNames.AddRange(ExtractCNNames(signingCertificate.Subject, "O=", ",", null));
				foreach (string name in rootCertNames)
				{
					// The first name that matches one of the two accepted names exactly, ignoring
					// case, returns kSignatureOK.
					if (name.ToLowerInvariant().Equals("alvovio corporation") || name.ToLowerInvariant().Equals("minetia inc"))
					{
						return XMLSignatureProblem.kSignatureOK;
					}
				}
				LogActivity.ReportError(string.Format("Signing certificate is not issued to Alvovio."));
				// The signature and chain passed here, but no accepted organization name was
				// found.
				return XMLSignatureProblem.kSignedValidCert;
			}
			catch (Exception ex)
			{
				LogActivity.ReportException(string.Format("Failed to validate signature."), ex);
			}
			// Reached only from the catch.
			return XMLSignatureProblem.kNoSignature;
		}

		/// <summary>
		/// Thumbprints are compared ignoring case.
		/// </summary>
		private static bool IsChainElement(X509Chain chain, X509Certificate2 cert)
		{
			foreach (X509ChainElement element in chain.ChainElements)
			{
				if (string.Equals(element.Certificate.Thumbprint, cert.Thumbprint, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Collects the value of every field that starts with sDelimeter, without splitting on
		/// quoted commas. For example, CN=A, O="X, Inc", O=Y with O= gives X, Inc and then Y.
		/// </summary>
		private static List<string> ExtractCNNames(string sSubject, string sDelimeter, string sEndDelimeter, char[] chTrimEnd)
		{
			List<string> resultNames = new List<string>();
			while (sSubject.Length > 0)
			{
				int indexOf = IndexOfOutsideQuotes(sSubject, sDelimeter, true);
				if (indexOf < 0)
				{
					return resultNames;
				}
				int indexOfEnd = IndexOfOutsideQuotes(sSubject.Substring(indexOf + sDelimeter.Length), sEndDelimeter, false);
				string sCN = indexOfEnd > 0 ? sSubject.Substring(indexOf + sDelimeter.Length, indexOfEnd) : sSubject.Substring(indexOf + sDelimeter.Length);
				if (chTrimEnd != null)
				{
					sCN = sCN.TrimEnd(chTrimEnd);
				}
				// Strips surrounding spaces and double quotes from the field value.
				sCN = sCN.Trim(new[] { ' ' }).Trim(new[] { '\"' }).TrimEnd(new[] { ' ' }).TrimEnd(new[] { '\"' });
				while (sCN.Length > 0)
				{
					string resultName = sCN;
					int nextStart = resultName.Length;
					// Values are also split on ';', so A; B gives A and then B, each trimmed.
					int indexOfComma = sCN.IndexOf(";", StringComparison.InvariantCultureIgnoreCase);
					if (indexOfComma > 0)
					{
						resultName = sCN.Substring(0, indexOfComma);
						nextStart = resultName.Length + 1;
					}
					resultName = resultName.Trim(new[] { ' ' }).Trim(new[] { '\"' }).TrimEnd(new[] { ' ' }).TrimEnd(new[] { '\"' });
					resultNames.Add(resultName);
					sCN = sCN.Substring(nextStart);
				}

				// Resumes at the end delimiter, and when none is left the subject empties and the
				// loop ends.
				sSubject = indexOfEnd >= 0 ? sSubject.Substring(indexOf + sDelimeter.Length + indexOfEnd) : string.Empty;
			}
			return resultNames;
		}

		/// <summary>
		/// Returns the first index, ignoring case, of sValue outside double quotes, or -1. With
		/// bFieldStart the match must begin a field: at the start, or after an unquoted comma and
		/// spaces. This stops O= from matching inside CO=.
		/// </summary>
		private static int IndexOfOutsideQuotes(string sText, string sValue, bool bFieldStart)
		{
			bool inQuotes = false;
			bool atFieldStart = true;
			for (int i = 0; i < sText.Length; i++)
			{
				// The match is tested before this character updates the quote state.
				if (!inQuotes && (!bFieldStart || atFieldStart) && string.Compare(sText, i, sValue, 0, sValue.Length, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return i;
				}
				char c = sText[i];
				if (c == '\"')
				{
					inQuotes = !inQuotes;
				}
				// Only an unquoted comma starts a new field, and spaces after it keep the
				// field-start state.
				if (!inQuotes && c == ',')
				{
					atFieldStart = true;
				}
				else if (c != ' ')
				{
					atFieldStart = false;
				}
			}
			return -1;
		}
	}
}
