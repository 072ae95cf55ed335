/*
 * Wraps Windows Installer calls from msi.dll to read properties from installed products and from
 * package files, enumerate related products, uninstall silently, read the Configuration table and
 * edit one InstallExecuteSequence condition. Methods that read a package or product open their own
 * database, package or product handle, read into a fixed-size StringBuilder, and close their
 * handles once the read is done. The ReadConfigDir overloads hide installer UI, set a property
 * from the platform install directory held in SimRegistry, and then run the costing actions in
 * order before reading PRODUCT_CONFIG. Many failure paths throw MsiErrorException, which carries a
 * WindowsInstallerError built by GetError from the raw code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using Alvovio.Installation.InstallClasses;
using static Alvovio.Installation.InstallClasses.MSIInterop;

namespace Alvovio.Installation
{
	/// <summary>
	/// Encapsulates access to the properties of an MSI.
	/// </summary>
	public sealed class MsiProps
	{
		#region fields
		/// <summary>
		/// pchValueBuf passes the buffer size in characters in and receives the value's length out;
		/// every caller here passes the StringBuilder capacity.
		/// </summary>
		[DllImport( "msi.dll", CharSet=CharSet.Unicode )]
		private static extern int MsiGetProperty( IntPtr hInstall, string szName, [Out] StringBuilder szValueBuf, ref int pchValueBuf );
		[DllImport( "msi.dll", CharSet=CharSet.Unicode )]
		private static extern int MsiSetProperty( IntPtr hInstall, string szName, string szValue );
		[DllImport( "msi.dll", CharSet=CharSet.Unicode )]
		private static extern uint MsiOpenPackage(
			string packagePath, ref IntPtr hInstall);
		[DllImport( "msi.dll", CharSet=CharSet.Unicode )]
		private static extern int MsiOpenPackageEx(
			string packagePath, int options, ref IntPtr hInstall);
		[DllImport("msi.dll", ExactSpelling=true)]
		private static extern uint MsiCloseHandle( IntPtr hAny );
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiGetProductInfo(
			string product, string property, [Out] StringBuilder valueBuf, ref int len );
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiInstallProduct(string packagePath, string commandLine);

		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiSetInternalUI( int installLevel, IntPtr pointerToWindow );
		/// <summary>
		/// valueBuf must hold at least 39 characters, because each call writes one braced product
		/// code.
		/// </summary>
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiEnumRelatedProducts(string upgradeCode, uint Reserved, uint productIndex, [Out] StringBuilder valueBuf );
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiOpenDatabase(string databasePath, Int32 persist, out IntPtr handleDb);

		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiDatabaseOpenView(IntPtr handleDb, String query, out IntPtr handleView);
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiViewExecute(IntPtr handleView, IntPtr handleRecord);
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiViewFetch(IntPtr handleView, out IntPtr handleRecord);
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiRecordGetString(IntPtr handleRecord, int field, StringBuilder valueBuf, out int lengthValueBuf);
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiGetSummaryInformation(IntPtr handleDb, string dbPath, uint updateCount, out IntPtr handleSummaryInfo);
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiSummaryInfoGetProperty(IntPtr handleSummaryInfo, uint property, out uint dataType, out int value, out System.Runtime.InteropServices.ComTypes.FILETIME fileTime, StringBuilder valueBuf, out int lengthValueBuf);
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiSummaryInfoGetPropertyCount(IntPtr handleSummaryInfo, out uint count);
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiDoAction(IntPtr hInstall, string szAction);
		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiOpenProduct(string productCode, out IntPtr hProduct);

		/// <summary>
		/// Mirrors Win32 and Windows Installer return codes so the int results of the imports can
		/// be cast and compared by name; ERROR_NO_MORE_ITEMS ends enumerations such as MsiViewFetch
		/// and MsiEnumRelatedProducts.
		/// </summary>
		public enum MsiErrorCodes : long
		{
			ERROR_SUCCESS							= 0L,
			ERROR_INVALID_HANDLE					= 6L,
			ERROR_INVALID_PARAMETER					= 87L,
			ERROR_OPEN_FAILED						= 110L,
			ERROR_INSTALL_SERVICE_FAILURE			= 1601L,
			ERROR_INSTALL_PACKAGE_VERSION			= 1613L,
			ERROR_INSTALL_ALREADY_RUNNING			= 1618L,
			ERROR_INSTALL_PACKAGE_OPEN_FAILED		= 1619L,
			ERROR_INSTALL_PACKAGE_INVALID			= 1620L,
			ERROR_INSTALL_UI_FAILURE				= 1621L,
			ERROR_INSTALL_LOG_FAILURE				= 1622L,
			ERROR_INSTALL_LANGUAGE_UNSUPPORTED		= 1623L,
			ERROR_INSTALL_PACKAGE_REJECTED			= 1625L,
			ERROR_CREATE_FAILED						= 1631L,
			ERROR_BAD_CONFIGURATION					= 1610L,
            ERROR_NO_MORE_ITEMS						= 259L,
            ERROR_NOT_ENOUGH_MEMORY					= 8L,
            ERROR_MORE_DATA							= 234L,
            ERROR_UNKNOWN_PRODUCT                   = 1605L,
            ERROR_UNKNOWN_PROPERTY                  = 1608L
		}

		/// <summary>
		/// Compared by name against the property argument of ReadProperty; PackageCode is read from
		/// summary information, and the other names match standard Property table entries.
		/// </summary>
		public enum MsiProperties
		{
			ProductName,
			ProductVersion,
			ProductCode,
			UpgradeCode,
			PackageCode
		}

		#region [DllImport("msi.dll", CharSet=CharSet.Unicode)]
		[DllImport("msi.dll", ExactSpelling=true)]
		private static extern IntPtr MsiCreateRecord(UInt32 cParams);

		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiRecordSetString(IntPtr hRecord, int iField, string szValue);

		[DllImport("msi.dll")]
		private static extern int MsiViewClose(IntPtr viewhandle);

		[DllImport("msi.dll", CharSet=CharSet.Unicode)]
		private static extern int MsiDatabaseCommit(IntPtr hDatabase);
		#endregion

		#endregion

		#region constructors
		/// <summary>
		/// Private, so the class is used only through its static members.
		/// </summary>
		private MsiProps()
		{
		}
		#endregion

		#region methods
		/// <summary>
		/// Returns the installer code unchanged; a caller walks index from 0 upward, reading one
		/// related product code per call, until the result is ERROR_NO_MORE_ITEMS (259).
		/// </summary>
		public static int EnumRelatedProducts( string upgradeCode, uint index, out string returnData )
		{
			// 39 characters fit a braced product code: 36 GUID characters plus two braces make 38,
			// plus the terminating null.
			StringBuilder productName = new StringBuilder(39);
			int retVal = MsiEnumRelatedProducts( upgradeCode, 0, index, productName );
			returnData = productName.ToString();
			return retVal;
		}

		public static int EnumRelatedProducts( Guid upgradeCodeGuid, uint index, out string returnData )
		{
			//---- MsiEnumRelatedProducts() expects the Guid format to be contained within a pair of braces
			return EnumRelatedProducts( "{" + upgradeCodeGuid.ToString() + "}", index, out returnData );
		}

		public static void UninstallMsi( string packagePath )	//---- Overload: perform uninstall "silently", 2 = no UI for any case.
		{
			// REMOVE=ALL on the command line asks the installer to remove every feature of the
			// product that the package belongs to.
			MsiProps.MsiInstallProduct( packagePath,  "REMOVE=ALL UILevel=2" );
		}

		public static string GetInstallProductInformation( string productGuid, string msiProperty, bool silent = false )
		{
			var sbReturnValue = new StringBuilder(1024);
			// bufLength starts equal to the buffer capacity, so a value of 1024 characters or more
			// returns ERROR_MORE_DATA and falls through to the error branch.
			int bufLength = 1024;
			// productGuid is passed unchanged, so it must already be a braced product code.
			var errorCode = (MsiErrorCodes)MsiGetProductInfo(productGuid, msiProperty, sbReturnValue, ref	bufLength);

			// Example: an unknown product returns null whatever silent is; any other failure, such
			// as ERROR_UNKNOWN_PROPERTY (1608), returns null when silent is true and throws
			// otherwise.
			if( errorCode == MsiErrorCodes.ERROR_SUCCESS )
			{
				return sbReturnValue.ToString();
			}

			// If the product guid is unknown, return null
			else if( errorCode == MsiErrorCodes.ERROR_UNKNOWN_PRODUCT )
			{
				return null;
			}
			else
			{
				// If silent, return null
				if( silent )
				{
					return null;
				}

				throw new MsiErrorException( string.Format( "Call to Microsoft API function MsiGetProductInfo() failed with a return code of {0} for product guid {1}, MsiProperty {2}.", errorCode, productGuid, msiProperty ), GetError( (int)errorCode ) );
			}
		}

		/// <summary>
		/// Returns the PRODUCT_CONFIG property of a package as it resolves on this machine, after
		/// BRAREZA has been set and costing has run.
		/// </summary>
		public static string ReadConfigDir( string msiPath )
		{
			// Installer UI is turned off before the package is opened, so the session and its
			// costing actions run without dialogs.
			HideMsiUI();
			IntPtr handleDb = IntPtr.Zero;
			int charCount = 1024;
			StringBuilder bufferConfigDir = new StringBuilder(1024);
			int errorCode = 0;

			// Open msi so we can read the properties
			errorCode = MsiOpenDatabase(msiPath, 0, out handleDb);
			// Persist mode 0 opened the database read-only; this handle is only closed at the end,
			// and the property itself is read through the package session below.
			if (errorCode != 0) 
			{
				throw new MsiErrorException(
					string.Format("Call to Microsoft API function MsiOpenDatabase() failed with a return code of {0}.", errorCode), GetError(errorCode));
			}

			IntPtr hInstall = IntPtr.Zero;
			// Option 1 asks the installer to ignore machine state when it creates the session for
			// this package.
			errorCode = MsiOpenPackageEx( msiPath, 1, /* REF */ ref hInstall );
			if (errorCode != 0) 
			{
				throw new MsiErrorException(
					string.Format("Call to Microsoft API function MsiOpenPackageEx() failed with a return code of {0}.", errorCode), GetError( errorCode ) );
			}

			// set the BRAREZA property
			MsiSetProperty( hInstall, "BRAREZA", (string)SimRegistry.GetSimSetting( SimSetting.PlatformInstallDir ) );

			// CostInitialize, FileCost and CostFinalize must run in this order; CostFinalize
			// resolves directory paths, and it uses the property value set just above.
			int costInitializeAction = 0;
			int fileCostAction = 0;
			int costFinalizeAction = 0;

			// needed to get proper PRODUCT_CONFIG value
			costInitializeAction = MsiDoAction( hInstall, "CostInitialize" );
			fileCostAction = MsiDoAction( hInstall, "FileCost" );
			costFinalizeAction = MsiDoAction( hInstall, "CostFinalize" );

			// The property is read only when all three actions return zero; otherwise all three
			// codes are reported together.
			if( costInitializeAction == 0 && fileCostAction == 0 && costFinalizeAction == 0 )
			{
				// charCount enters as 1024, the buffer capacity; a longer value returns
				// ERROR_MORE_DATA (234) and throws.
				errorCode = MsiGetProperty(hInstall, "PRODUCT_CONFIG", bufferConfigDir, ref charCount);
				if (errorCode != 0)
				{
					throw new MsiErrorException(
						string.Format("Call to Microsoft API function MsiGetProperty() failed with a return code of {0}.", errorCode), GetError(errorCode));
				}
			}
			else
			{
				throw new MsiErrorException(
				string.Format( "Up to three calls to Microsoft API function MsiDoAction() failed with return codes of {0}, {1} and {2}.", costInitializeAction.ToString(),
				               fileCostAction.ToString(), costFinalizeAction.ToString() ), GetError( errorCode ) );
			}
			MsiCloseHandle(handleDb);
			MsiCloseHandle(hInstall);

			if( null == bufferConfigDir )
			{
				return "";
			}
			return bufferConfigDir.ToString();
		}

		/// <summary>
		/// Returns the named column of every Configuration row in Sequence order. columnName is
		/// inserted directly into the SQL text, so it must be a valid column name. A row whose
		/// string read fails is skipped, so the list can be shorter than the table or empty.
		/// </summary>
		public static List<string> ReadConfigurationTable( string msiPath, string columnName )
		{
			int charCount = 2048;
            List<string> results = new List<string>();
            StringBuilder returnValue = new StringBuilder(2048);

			string query;
			IntPtr handleDb = IntPtr.Zero;
			IntPtr viewHandle = IntPtr.Zero;
			IntPtr executeHandle = IntPtr.Zero;
			IntPtr recordHandle = IntPtr.Zero;

            MsiOpenDatabase( msiPath, 0, out handleDb );

			query = string.Format( "SELECT {0} FROM Configuration ORDER BY Sequence", columnName );
			MsiDatabaseOpenView( handleDb, query, out viewHandle );
			// executeHandle stays IntPtr.Zero, so the query runs without a parameter record.
			MsiViewExecute( viewHandle, executeHandle );
			// After the last row, MsiViewFetch returns ERROR_NO_MORE_ITEMS, which ends the loop.
			while( ( MsiProps.MsiErrorCodes )MsiViewFetch( viewHandle, out recordHandle ) == MsiErrorCodes.ERROR_SUCCESS )
			{
				if( ( MsiProps.MsiErrorCodes )MsiRecordGetString( recordHandle, 1, returnValue, out charCount ) == MsiErrorCodes.ERROR_SUCCESS )
				{
					results.Add( returnValue.ToString() );
					// MsiRecordGetString overwrites charCount with the string length, so it is
					// reset to the buffer size before the next row.
					charCount = 2048;
				}
			}

			MsiCloseHandle( recordHandle );
			MsiCloseHandle( viewHandle );
			MsiCloseHandle( handleDb );

			return results;
		}

		/// <summary>
		/// Runs the same costing sequence as the path overload, but in a session opened for the
		/// installed product, so PRODUCT_CONFIG resolves for that installed product rather than for
		/// a package file.
		/// </summary>
		public static string ReadConfigDir( Guid productCode )
		{
			HideMsiUI();
			int charCount = 1024;
			StringBuilder bufferConfigDir = new StringBuilder(1024);
			int errorCode = 0;
			IntPtr hProduct = IntPtr.Zero;

			//---- Open the related Install Execution Session to configure
			errorCode = MsiOpenProduct("{" + productCode.ToString() + "}", out hProduct );
			if(errorCode != 0)
			{
				throw new MsiErrorException(
					string.Format( "Call to Microsoft API function MsiOpenProduct() failed with a return code of {0}.", errorCode ), GetError( errorCode ) );
			}

			// Unlike in the path overload, a failure to set the property throws here before any
			// costing runs.
			errorCode = MsiSetProperty( hProduct, "BRAREZA", (string)SimRegistry.GetSimSetting( SimSetting.PlatformInstallDir ) );
			if( errorCode != 0 )
			{
				throw new MsiErrorException(
					string.Format( "Call to Microsoft API function MsiSetProperty() failed with a return code of {0}.", errorCode ), GetError( errorCode ) );
			}

			int costInitializeAction = 0;
			int fileCostAction = 0;
			int costFinalizeAction = 0;

			// needed to get proper PRODUCT_CONFIG value
			costInitializeAction = MsiDoAction( hProduct, "CostInitialize" );
			fileCostAction = MsiDoAction( hProduct, "FileCost" );
			costFinalizeAction = MsiDoAction( hProduct, "CostFinalize" );

			if( costInitializeAction == 0 && fileCostAction == 0 && costFinalizeAction == 0 )
			{
				errorCode = MsiGetProperty(hProduct, "PRODUCT_CONFIG", bufferConfigDir, ref charCount);
				if (errorCode != 0)
				{
					throw new MsiErrorException(
						string.Format( "Call to Microsoft API function MsiGetProperty() failed with a return code of {0}.", errorCode ), GetError( errorCode ) );
				}
			}
			else
			{
				throw new MsiErrorException(
				string.Format( "Up to three calls to Microsoft API function MsiDoAction() failed with return codes of {0}, {1} and {2}.", costInitializeAction.ToString(),
							   fileCostAction.ToString(), costFinalizeAction.ToString() ), GetError( errorCode ) );
			}
			MsiCloseHandle( hProduct );

			if( null == bufferConfigDir )
			{
				return "";
			}
			return bufferConfigDir.ToString();
		}

		private static WindowsInstallerError GetError( int errorCode )
		{
			// Turns a raw code into the WindowsInstallerError member of the same value; the code
			// must be defined in that enum, because Enum.GetName returns null otherwise and
			// Enum.Parse then throws.
			return (WindowsInstallerError) Enum.Parse( typeof( WindowsInstallerError ), Enum.GetName( typeof( WindowsInstallerError ), errorCode ) );
		}

		/// <summary>
		/// Reads one property directly from a session on the installed product, with no costing
		/// actions; the product code is braced before opening, and a value of 1024 characters or
		/// more makes MsiGetProperty fail and throw.
		/// </summary>
		public static string ReadProperty( Guid productGuid, string property )
		{
			HideMsiUI();
			IntPtr hProduct = IntPtr.Zero;
			int errorCode = 0;
			int charCount = 1024;
			StringBuilder bufferProp = new StringBuilder(1024);

			// Open this product so we can read the properties
			//---- Open the related Install Execution Session to configure
			errorCode = MsiOpenProduct("{" + productGuid.ToString() + "}", out hProduct );
			if(errorCode != 0)
			{
				throw new MsiErrorException(string.Format("Call to Microsoft API function MsiOpenProduct() failed with a return code of {0}.", errorCode), GetError(errorCode));
			}

			errorCode = MsiGetProperty(hProduct, property, bufferProp, ref charCount);
			if (errorCode != 0) 
			{
				throw new MsiErrorException(string.Format("Call to Microsoft API function MsiGetProperty() failed with a return code of {0}.", errorCode), GetError(errorCode));
			}

			MsiCloseHandle(hProduct);

			return bufferProp.ToString();
		}

		/// <summary>
		/// Get property summary/value from msi	installer (.msi) file
		/// </summary>
		/// <param name="msiPath"></param>
		/// <param name="property"></param>
		/// <returns></returns>
		public static string ReadProperty( string msiPath, string property )
		{
			IntPtr handleDb = IntPtr.Zero;
			int errorCode = 0;

			// Open this Microsoft Installer (.msi) database 
			errorCode = MsiOpenDatabase(msiPath, 0, out handleDb);
			if (errorCode != 0) 
			{
				throw new MsiErrorException(string.Format("Call to Microsoft API function MsiOpenDatabase() failed with a return code of {0}.", errorCode), GetError(errorCode));
			}

			// The private overload takes ownership of handleDb and closes it.
			return ReadProperty( handleDb, property);
		}

		/// <summary>
		/// Reads one property from an open database and closes handleDb before it returns, so
		/// callers must not use the handle afterwards. PackageCode comes from summary information;
		/// any other name is looked up in the Property table. If a name has no row, the buffer
		/// stays empty and the result is an empty string.
		/// </summary>
		private static string ReadProperty( IntPtr handleDb, string property )
		{
			int charCount = 1024;
			StringBuilder returnValue = new StringBuilder(1024);

			string query;
			IntPtr handleView = IntPtr.Zero;
			IntPtr handleRecord = IntPtr.Zero;
			IntPtr recordExecute = IntPtr.Zero;
			int errorCode = 0;
		
			if( MsiProps.MsiProperties.PackageCode.ToString() == property )
			{
				uint dataType;
				int value;
				IntPtr handleSummaryInfo = IntPtr.Zero;
				// With a database handle given, the summary information comes from that database;
				// an update count of 0 opens it for reading only.
				errorCode = MsiGetSummaryInformation( handleDb, @"0", 0, out handleSummaryInfo);
				if (errorCode != 0) 
				{
					throw new MsiErrorException(
						string.Format("Call to Microsoft API function MsiGetSummaryInformation() failed with a return code of {0}.", errorCode), GetError(errorCode));
				}
				System.Runtime.InteropServices.ComTypes.FILETIME fileTime;
				// Summary property ID 9 is the Revision Number, which holds the package code.
				MsiProps.MsiSummaryInfoGetProperty( handleSummaryInfo, 9, out dataType, out value, out fileTime, returnValue, out charCount );
				MsiCloseHandle( handleSummaryInfo );
			}
			else
			{
				// The ? marker is filled from the one-field record built below, so the property
				// name is not placed in the SQL text.
				query = "SELECT Value FROM Property WHERE Property = ?";
				MsiDatabaseOpenView( handleDb, query, out handleView );
				recordExecute = MsiCreateRecord( 1 );
				MsiRecordSetString( recordExecute, 1, property );
				MsiViewExecute( handleView, recordExecute );
				// Only one fetch is made because Property is the key of the Property table, so at
				// most one row matches.
				MsiViewFetch( handleView, out handleRecord );
				MsiRecordGetString( handleRecord, 1, returnValue, out charCount );
				MsiCloseHandle( recordExecute );
				MsiCloseHandle( handleRecord );
				MsiCloseHandle( handleView );
			}

			MsiCloseHandle( handleDb );
			return returnValue.ToString();
		}

		/// <summary>
		/// Reads several properties over a single database handle and returns the values in the
		/// same order as the names. For example, { "ProductName", "PackageCode" } fills index 0
		/// from the Property table and index 1 from summary information. The database handle is
		/// closed once, after the loop.
		/// </summary>
		public static string[] ReadProperty( string msiPath, string[] properties )
		{
			IntPtr handleDb = IntPtr.Zero;
			int summaryValue;
			int errorCode = 0;
			string[] returnValues = new string[ properties.Length ];

			MsiOpenDatabase( msiPath, 0, out handleDb );

			int counter = 0;
			foreach( string s in properties )
			{
				// Buffer and length are reset for each name, so the length of one value cannot
				// limit the next read.
				int charCount = 1024;
				StringBuilder returnValue = new StringBuilder( 1024 );
				IntPtr handleSummaryInfo = IntPtr.Zero;

				if( MsiProps.MsiProperties.PackageCode.ToString( )== s )
				{
					uint dataType;
					errorCode = MsiGetSummaryInformation( handleDb, @"0", 0, out handleSummaryInfo);
					if (errorCode != 0) 
					{
						throw new MsiErrorException(
							string.Format("Call to Microsoft API function MsiGetSummaryInformation() failed with a return code of {0}.", errorCode), GetError(errorCode));
					}
					System.Runtime.InteropServices.ComTypes.FILETIME fileTime;
					MsiProps.MsiSummaryInfoGetProperty( handleSummaryInfo, 9, out dataType, out summaryValue, out fileTime, returnValue, out charCount );
					MsiCloseHandle( handleSummaryInfo );
				}
				else
				{
					string query;
					IntPtr handleView = IntPtr.Zero;
					IntPtr handleRecord = IntPtr.Zero;
					IntPtr recordExecute = IntPtr.Zero;

					query = "SELECT Value FROM Property WHERE Property = ?";
					MsiDatabaseOpenView( handleDb, query, out handleView );
					recordExecute = MsiCreateRecord( 1 );
					MsiRecordSetString( recordExecute, 1, s );
					MsiViewExecute( handleView, recordExecute );
					MsiViewFetch( handleView, out handleRecord );
					MsiRecordGetString( handleRecord, 1, returnValue, out charCount );
					MsiCloseHandle( recordExecute );
					MsiCloseHandle( handleRecord );
					MsiCloseHandle( handleView );
				}
				
				returnValues[ counter++ ] = returnValue.ToString( );
			}

			MsiCloseHandle( handleDb );
			return returnValues;
		}

		/// <summary>
		/// Sets the process-wide internal UI level to 2, no UI, so later installer calls from this
		/// process show no dialogs.
		/// </summary>
		public static void HideMsiUI()
		{
			MsiSetInternalUI( 2, IntPtr.Zero );
		}

		/// <summary>
		/// Rewrites the Condition of one action row in the package's InstallExecuteSequence table
		/// and commits the change. value is placed into the UPDATE text exactly as written. The
		/// method returns true only when closing the view and committing both succeed.
		/// </summary>
		public static bool ChangeInstallExecuteSequenceMsiTable (string path, string value)
		{
			bool success = false;
			string query = "UPDATE InstallExecuteSequence SET Condition=" + value + " Where Action='WiseUpgradeCheck'"; // the query that will be used to update the table
			IntPtr handleDb = IntPtr.Zero;
			IntPtr handleRecord = IntPtr.Zero;
			IntPtr handleView = IntPtr.Zero;
			// Persist mode 2 opens the database in transact mode: edits reach the file only
			// through MsiDatabaseCommit and are discarded if the handle closes without it.
			int persistFlag = 2;

			try
			{
				MsiErrorCodes error = ( MsiErrorCodes )MsiOpenDatabase( path, persistFlag, out handleDb );
				if( error != MsiErrorCodes.ERROR_SUCCESS )
				{
					success = false;
				}

				handleRecord = MsiCreateRecord( 1 );
				if( handleDb == IntPtr.Zero )
				{
					success = false;
				}

				// set new upgrade criteria value
				error = ( MsiErrorCodes )MsiRecordSetString( handleRecord, 1, value );
				if( error != MsiErrorCodes.ERROR_SUCCESS )
				{
					success = false;
				}

				// open a view of the database
				error = ( MsiErrorCodes )MsiDatabaseOpenView( handleDb, query, out handleView );
				if( error != MsiErrorCodes.ERROR_SUCCESS )
				{
					success = false;
				}

				// set the value
				error = ( MsiErrorCodes )MsiViewExecute( handleView, handleRecord );
				if( error != MsiErrorCodes.ERROR_SUCCESS )
				{
					success = false;
				}

				// close view
				error = ( MsiErrorCodes )MsiViewClose( handleView );
				if( error == MsiErrorCodes.ERROR_SUCCESS )
				{
					// Save the modified view
					error = ( MsiErrorCodes )MsiDatabaseCommit( handleDb );
					if( error == MsiErrorCodes.ERROR_SUCCESS )
					{
						success = true;
					}
					else if( error != MsiErrorCodes.ERROR_SUCCESS )
					{
						success = false;
					}
				}
				else if( error != MsiErrorCodes.ERROR_SUCCESS )
				{
					success = false;
				}
			}

			finally
			{
				// Each handle is closed only if it was created, and this runs whether the steps
				// above succeed or fail.
				if( handleRecord != IntPtr.Zero )
				{
					MsiCloseHandle( handleRecord );
				}
				if( handleView != IntPtr.Zero )
				{
					MsiCloseHandle( handleView );
				}
				if( handleDb != IntPtr.Zero )
				{
					MsiCloseHandle( handleDb );
				}
			}

			return success;
		}
		#endregion
	}
}
