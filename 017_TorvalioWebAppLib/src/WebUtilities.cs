/*
 * Static helpers for an ASP.NET storefront: sending plain or HTML mail with per-store SMTP
 * settings, rewriting URL query strings, making Enter submit a chosen button, clearing cache
 * entries by prefix, streaming export files to the response and adding a canonical link tag. The
 * public SendMail and SendHtmlMail overloads resolve a Store when none is given, then build the
 * message and SMTP client and send. After a send returns, a copy of the mail is kept in session
 * state, where GetLatestEmail reads it. Canonicalization reads configuration, finds which stores
 * carry the product, category or department behind the page, and picks the store to link to. Most
 * helpers read HttpContext.Current, so they need a live request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using Torvalio.Shared.Utilities;
using Torvalio.Domain;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Products;
using Torvalio.Shared.Domain.Logging;
using Torvalio.Shared.SystemServices;

namespace Torvalio.WebAppLib
{
	public enum EditorList
	{
		PlainText,
		Html
	}

	public enum ProductListDisplayStyle
	{
		RowStyle = 1,
		ColumnStyle1 = 2,
		Columnstyle2 = 3
	}

	/// <summary>
	/// Snapshot of the last mail sent in the current session; From holds the bare address and
	/// FromName the display name, kept as plain strings.
	/// </summary>
	public class EmailDetails
	{
		public string From;
		public string FromName;
		public string To;
		public string Subject;
		public string Body;

		public EmailDetails()
		{
		}
	}

	public static class WebUtilities
	{
		/// <summary>
		/// Backed by the "LatestEmail" session entry. Before any mail is sent it returns a new
		/// EmailDetails with all fields null, and that object is not stored. HttpSessionState.Add
		/// overwrites an existing item with the same name, so each send replaces the previous
		/// snapshot.
		/// </summary>
		private static EmailDetails LatestEmailSession
		{
			get
			{
				if( HttpContext.Current.Session["LatestEmail"] == null )
					return new EmailDetails();
				return (EmailDetails)HttpContext.Current.Session["LatestEmail"];
			}
			set
			{
				HttpContext.Current.Session.Add( "LatestEmail", value );
			}
		}

		/// <summary>
		/// Only called after SmtpClient.Send has returned, so a send that throws leaves the earlier
		/// snapshot in place.
		/// </summary>
		private static void SaveEmailToSession( MailAddress from, string to, string subject, string body )
		{
			EmailDetails newLatestEmailSession = new EmailDetails();
			newLatestEmailSession.From = from.Address;
			newLatestEmailSession.FromName = from.DisplayName;
			newLatestEmailSession.To = to;
			newLatestEmailSession.Subject = subject;
			newLatestEmailSession.Body = body;

			LatestEmailSession = newLatestEmailSession;
		}

		private static MailMessage CreateMailMessage( MailAddress from, string to, string subject, string body )
		{
			MailMessage mailMessage = new MailMessage();

			string[] arrayto = to.Split( new char[] { ';', ',' } );
			foreach( string item in arrayto )
			{
				if( !String.IsNullOrEmpty( item.Trim() ) )
					mailMessage.To.Add( new MailAddress( item ) );
			}

			mailMessage.From = from;
			mailMessage.Subject = subject;
			mailMessage.Body = body;
			return mailMessage;
		}

		private static MailMessage CreateHtmlMailMessage( MailAddress from, string to, string subject, string body )
		{
			// Reuses CreateMailMessage for recipients, sender, subject and body, and only marks
			// the body as HTML and sets UTF-8 for body and subject.
			MailMessage mailMessage = CreateMailMessage( from, to, subject, body );
			mailMessage.IsBodyHtml = true;
			mailMessage.BodyEncoding = Encoding.UTF8;
			mailMessage.SubjectEncoding = Encoding.UTF8;
			return mailMessage;
		}

		/// <summary>
		/// Looks up the Login template children by their IDs. If one is missing, FindControl gives
		/// null and TieButton adds nothing for it, because null is neither an HtmlControl nor a
		/// WebControl.
		/// </summary>
		private static void TieLoginWithButton( Page page, Login login, Control button )
		{
			Control userName = login.FindControl( "UserName" );
			Control passWord = login.FindControl( "Password" );
			Control rememberMe = login.FindControl( "RememberMe" );

			WebUtilities.TieButton( page, userName, button );
			WebUtilities.TieButton( page, passWord, button );
			WebUtilities.TieButton( page, rememberMe, button );
		}

		private static SmtpClient CreateSmtpClient()
		{
			return new SmtpClient(
				DataAccessContext.Configurations.GetValue( "SmtpServer" ),
				DataAccessContext.Configurations.GetIntValue( "SmtpPort" ) );
		}

		/// <summary>
		/// SMTP host and port come from store-scoped configuration, so each store can use its own
		/// mail server.
		/// </summary>
		private static SmtpClient CreateSmtpClient( Store store )
		{
			return new SmtpClient(
				DataAccessContext.Configurations.GetValue( "SmtpServer", store ),
				DataAccessContext.Configurations.GetIntValue( "SmtpPort", store ) );
		}

		private static void SetAuthentication( SmtpClient mailClient )
		{
			NetworkCredential smtpCredential = new NetworkCredential(
				DataAccessContext.Configurations.GetValue( "SmtpUserName" ),
				DataAccessContext.Configurations.GetValue( "SmtpPassword" ) );
			mailClient.UseDefaultCredentials = false;
			mailClient.Credentials = smtpCredential;
		}

		/// <summary>
		/// Default credentials are turned off so that the store's configured user name and password
		/// are the ones sent to the server.
		/// </summary>
		private static void SetAuthentication( SmtpClient mailClient, Store store )
		{
			NetworkCredential smtpCredential = new NetworkCredential(
				DataAccessContext.Configurations.GetValue( "SmtpUserName", store ),
				DataAccessContext.Configurations.GetValue( "SmtpPassword", store ) );
			mailClient.UseDefaultCredentials = false;
			mailClient.Credentials = smtpCredential;
		}

		/// <summary>
		/// Splits at the first '?'. For example, "a.aspx?x=1&amp;y=2" gives path "a.aspx" and query
		/// "x=1&amp;y=2". Without a '?', the whole URL is the path and the query is empty.
		/// </summary>
		private static void SplitPathAndQuery( string url, out string path, out string query )
		{
			int questionMarkIndex = url.IndexOf( '?' );

			if( questionMarkIndex >= 0 )
			{
				path = url.Substring( 0, questionMarkIndex );
				query = url.Substring( questionMarkIndex + 1 );
			}
			else
			{
				path = url;
				query = string.Empty;
			}
		}

		/// <summary>
		/// If the text contains "productid=" (checked in lower case), the ProductID value is read
		/// from the part after '?'. Otherwise the ProductName value is turned into an ID through
		/// the repository. Because IndexOf returns -1 when there is no '?', the +1 makes the parse
		/// start at index 0, which covers the whole string. Example: "Product.aspx?ProductID=42"
		/// gives "42".
		/// </summary>
		private static string GetProductID( string pathAndQuery )
		{
			if( String.IsNullOrEmpty( pathAndQuery ) || !pathAndQuery.ToLower().Contains( "productid=" ) )
				return DataAccessContext.ProductRepository.GetProductIDFromUrlName( GetProductName( pathAndQuery ) );
			else
				return HttpUtility.ParseQueryString( pathAndQuery.Substring( pathAndQuery.IndexOf( '?' ) + 1 ) )[ "ProductID" ];
		}

		/// <summary>
		/// Returns an empty string when the input or the ProductName value is missing, so the
		/// repository lookup gets a string and not null.
		/// </summary>
		private static string GetProductName( string pathAndQuery )
		{
			if( String.IsNullOrEmpty( pathAndQuery ) )
				return String.Empty;
			else
				return HttpUtility.ParseQueryString( pathAndQuery.Substring( pathAndQuery.IndexOf( '?' ) + 1 ) )[ "ProductName" ] ?? String.Empty;
		}

		/// <summary>
		/// Uses exact ordinal string equality; an empty list gives false.
		/// </summary>
		private static bool IsCanonStoreIDAvailable( IList<string> storeIDList, string canonStoreID )
		{
			foreach( string storeID in storeIDList )
				if( canonStoreID.Equals( storeID ) )
					return true;
			return false;
		}

		/// <summary>
		/// Picks the entity from the page name, tested in this order: product pages use the product
		/// itself, list and catalog pages use the first category under the store's configured root
		/// category, and items and department pages use the first department under the root
		/// department. A URL matching several patterns takes the first branch. Any other page, or a
		/// null repository result, gives an empty list.
		/// </summary>
		private static IList<string> GetAvailableStoreIDList( StoreRetriever storeRetriever, Culture culture, string pageAndQueryUrl )
		{
			string currentStoreID = storeRetriever.GetCurrentStoreID();
			if( pageAndQueryUrl.ToLower().Contains( "-details.aspx" ) || pageAndQueryUrl.ToLower().Contains( "product.aspx" ) )
			{
				string productID = GetProductID( pageAndQueryUrl );

				Product product = DataAccessContext.ProductRepository.GetOne( culture, productID, currentStoreID );
				return product.GetAvailableStoreIDList();
			}
			if( pageAndQueryUrl.ToLower().Contains( "-list.aspx" ) || pageAndQueryUrl.ToLower().Contains( "catalog.aspx" ) )
			{
				string categoryID = DataAccessContext.Configurations.GetValue( "RootCategory", storeRetriever.GetStore() );

				IList<Category> categoryList = DataAccessContext.CategoryRepository.GetByRootID(
					culture, categoryID, "CategoryID", BoolFilter.ShowAll );
				if( categoryList != null )
					return categoryList[0].GetAvailableStoreIDList();
			}
			if( pageAndQueryUrl.ToLower().Contains( "-items.aspx" ) || pageAndQueryUrl.ToLower().Contains( "department.aspx" ) )
			{
				string departmentID = DataAccessContext.Configurations.GetValue( "RootDepartment", storeRetriever.GetStore() );

				IList<Department> departmentList = DataAccessContext.DepartmentRepository.GetByRootID(
					culture, departmentID, "DepartmentID", BoolFilter.ShowAll );
				if( departmentList != null )
					return departmentList[0].GetAvailableStoreIDList();
			}
			return new List<string>();
		}

		/// <summary>
		/// Overloads without a Store resolve the current one with a new StoreRetriever on every
		/// call. String senders are wrapped in MailAddress. All of them end in the two
		/// five-argument methods below.
		/// </summary>
		public static void SendMail( string from, string to, string subject, string body, Store store )
		{
			SendMail( new MailAddress( from ), to, subject, body, store );
		}

		public static void SendMail( string from, string to, string subject, string body )
		{
			SendMail( new MailAddress( from ), to, subject, body, new StoreRetriever().GetStore() );
		}

		public static void SendHtmlMail( string from, string to, string subject, string body, Store store )
		{
			SendHtmlMail( new MailAddress( from ), to, subject, body, store );
		}

		public static void SendHtmlMail( MailAddress from, string to, string subject, string body )
		{
			SendHtmlMail( from, to, subject, body, new StoreRetriever().GetStore() );
		}

		public static void SendHtmlMail( string from, string to, string subject, string body )
		{
			SendHtmlMail( new MailAddress( from ), to, subject, body, new StoreRetriever().GetStore() );
		}

		public static void SendMail( MailAddress from, string to, string subject, string body )
		{
			SendMail( from, to, subject, body, new StoreRetriever().GetStore() );
		}

		/// <summary>
		/// The message and client are built first, then authentication is set if the store requires
		/// it. SSL is read inside a try, so a failed setting read is logged and SSL is turned off
		/// instead of stopping the send. Exceptions from Send reach the caller, and in that case
		/// the session snapshot is not updated.
		/// </summary>
		public static void SendMail( MailAddress from, string to, string subject, string body, Store store )
		{
			MailMessage mailMessage = CreateMailMessage( from, to, subject, body );

			SmtpClient mailClient = CreateSmtpClient( store );

			if( DataAccessContext.Configurations.GetBoolValue( "SmtpAuthenRequired", store ) )
			{
				SetAuthentication( mailClient, store );
			}

			try
			{
				mailClient.EnableSsl = DataAccessContext.Configurations.GetBoolValue( "SmtpSslRequired", store );
			}
			catch( Exception ex )
			{
				LogError( ex );
				mailClient.EnableSsl = false;
			}

			mailClient.Send( mailMessage );
			SaveEmailToSession( from, to, subject, body );
		}

		/// <summary>
		/// Same steps as the plain SendMail, differing only in the message builder, so changes to
		/// one usually belong in both.
		/// </summary>
		public static void SendHtmlMail( MailAddress from, string to, string subject, string body, Store store )
		{
			MailMessage mailMessage = CreateHtmlMailMessage( from, to, subject, body );

			SmtpClient mailClient = CreateSmtpClient( store );

			if( DataAccessContext.Configurations.GetBoolValue( "SmtpAuthenRequired", store ) )
			{
				SetAuthentication( mailClient, store );
			}

			try
			{
				mailClient.EnableSsl = DataAccessContext.Configurations.GetBoolValue( "SmtpSslRequired", store );
			}
			catch( Exception ex )
			{
				LogError( ex );
				mailClient.EnableSsl = false;
			}

			mailClient.Send( mailMessage );
			SaveEmailToSession( from, to, subject, body );
		}

		/// <summary>
		/// Does not return null: with nothing stored, the property getter hands back an empty
		/// EmailDetails.
		/// </summary>
		public static EmailDetails GetLatestEmail()
		{
			return LatestEmailSession;
		}

		/// <summary>
		/// Expired logs are purged before the new entry is written, each with its own FileManager.
		/// An exception from purging or saving is not caught here and reaches the caller, including
		/// the catch blocks in the send methods.
		/// </summary>
		public static void LogError( Exception ex )
		{
			ExceptionLogPurger purger = new ExceptionLogPurger( new FileManager() );
			purger.PurgeExpiredLogs();
			Torvalio.Shared.Domain.Logging.ExceptionLog log = new Torvalio.Shared.Domain.Logging.ExceptionLog( ex, new FileManager() );
			log.Save();
		}

		/// <summary>
		/// Returns valid IP address.
		/// This function fix the proxy bug in http protocal,
		/// use: Request.ServerVariables["HTTP_X_FORWARDED_FOR"]
		/// </summary>
		/// <returns>Visitor's Valid IP address </returns>
		public static string GetVisitorIP()
		{
			// The forwarded-for header is returned as received, which can be a comma-separated
			// list of addresses. REMOTE_ADDR is used only when that header is missing or empty.
			string ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

			if( string.IsNullOrEmpty( ip ) )
				ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
			return ip;
		}

		public static bool IsCurrentLoginCustomers()
		{
			// Only the first role returned is compared, using case-sensitive equality; a user with
			// no roles is not counted as a customer.
			String[] s = Roles.GetRolesForUser();
			if( s.Length == 0 )
				return false;
			else if( s[0] == "Customers" )
				return true;
			else
				return false;
		}

		/// <summary>
		/// Builds an onkeydown handler: on key code 13 (Enter) it triggers the button and returns
		/// false to cancel the browser's own form submit, and any other key returns true.
		/// LinkButton and ImageButton fire their postback reference with ':' turned into '$'. Other
		/// buttons are clicked through the first form's element whose name is the UniqueID with ':'
		/// turned into '_'.
		/// </summary>
		public static void TieButton( Page page, Control TextBoxToTie, Control ButtonToTie )
		{
			string script = "";

			if( ButtonToTie is LinkButton )
			{
				script =
					"if ((event.which && event.which == 13) || (event.keyCode && event.keyCode == 13)) {" +
					page.ClientScript.GetPostBackEventReference( ButtonToTie, "" ).Replace( ":", "$" ) + ";return false;} else return true;";
			}
			else if( ButtonToTie is ImageButton )
			{
				script =
					"if ((event.which && event.which == 13) || (event.keyCode && event.keyCode == 13)) {" +
					page.ClientScript.GetPostBackEventReference( ButtonToTie, "" ).Replace( ":", "$" ) + ";return false;} else return true;";
			}
			else
			{
				script =
					"if ((event.which && event.which == 13) || (event.keyCode && event.keyCode == 13)) {document.forms[0].elements['" + ButtonToTie.UniqueID.Replace( ":", "_" ) + "'].click();return false;} else return true; ";
			}


			// Only HtmlControl and WebControl expose Attributes here; other control types are left
			// without a handler.
			if( TextBoxToTie is HtmlControl )
			{
				((HtmlControl)TextBoxToTie).Attributes.Add( "onkeydown", script );
			}

			else if( TextBoxToTie is WebControl )
			{
				((WebControl)TextBoxToTie).Attributes.Add( "onkeydown", script );
			}
		}

		/// <summary>
		/// Ties the Login template's "LoginButton" to Enter in the user name, password and
		/// remember-me fields.
		/// </summary>
		public static void TieLoginControl( Page page, Login login )
		{
			Control button = login.FindControl( "LoginButton" );
			TieLoginWithButton( page, login, button );
		}

		/// <summary>
		/// Same as TieLoginControl, but for templates whose submit control is "uxLoginImageButton".
		/// </summary>
		public static void TieLoginControlImageButton( Page page, Login login )
		{
			Control button = login.FindControl( "uxLoginImageButton" );
			TieLoginWithButton( page, login, button );
		}

		/// <summary>
		/// Add or replace query name,value in original url
		/// </summary>
		/// <param name="originalUrl">Original URL</param>
		/// <param name="queryName">Query Name</param>
		/// <param name="queryValue">Query Value</param>
		/// <returns></returns>
		public static string UrlAddQueryVariable( string originalUrl, string queryName, string queryValue )
		{
			// Any existing occurrences are removed first, so the name appears once at the end. For
			// example, ("p.aspx?a=1&b=2", "a", "3") gives "p.aspx?b=2&a=3". Name and value are
			// appended without URL encoding.
			string path = UrlRemoveQueryVariable( originalUrl, queryName );

			StringBuilder build = new StringBuilder();
			build.Append( path );

			if( path.Contains( "?" ) )
				build.Append( '&' );
			else
				build.Append( '?' );

			build.AppendFormat( "{0}={1}", queryName, queryValue );
			return build.ToString();
		}

		/// <summary>
		/// Remove query in specific original url
		/// </summary>
		/// <param name="originalUrl">Original URL</param>
		/// <param name="queryName">Query Name</param>
		/// <returns></returns>
		public static string UrlRemoveQueryVariable( string originalUrl, string queryName )
		{
			// Drops every pair whose text starts with queryName plus "=" (ignoring case) and keeps
			// the others in order. A bare "a" with no "=" is kept. Empty pieces from "&&"
			// disappear. If nothing remains, no '?' is written, so removing "a" from "p.aspx?a=1"
			// gives "p.aspx".
			string path;
			string query;
			SplitPathAndQuery( originalUrl, out path, out query );

			StringBuilder builder = new StringBuilder();
			builder.Append( path );

			string[] queryVariables =
				query.Split( new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries );
			// Records whether '?' has been written yet, so the first kept pair gets '?' and the
			// rest get '&'.
			bool continueCheck = false;

			for( int i = 0; i < queryVariables.Length; i++ )
			{
				if( !queryVariables[i].StartsWith( queryName + "=", StringComparison.OrdinalIgnoreCase ) )
				{
					if( !continueCheck )
					{
						builder.Append( '?' );
						continueCheck = true;
					}
					else
					{
						builder.Append( '&' );
					}
					builder.Append( queryVariables[i] );
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// get the Relative URL from the request url,
		/// request url contain application path and relatie path
		/// </summary>
		/// <returns>Relative url with queries</returns>
		public static string GetApplicationRelativePath()
		{
			// Cuts the application's virtual path off Url.AbsolutePath, which holds no query
			// string. With application "/shop", "/shop/catalog.aspx" becomes "/catalog.aspx". With
			// an application at "/", the length is 1, so "/catalog.aspx" becomes "catalog.aspx".
			HttpRequest request = HttpContext.Current.Request;
			int appLength = request.ApplicationPath.Length;
			return request.Url.AbsolutePath.Substring( appLength );// Real page name without appication name
		}

		public static string ReplaceNewLine( string text )
		{
			// Only "\n" is replaced, so "\r\n" input keeps its "\r" before each "<br/>".
			return text.Replace( "\n", "<br/>" );
		}

		public static void ClearCacheWithPrefix( string prefix )
		{
			// Matching keys are collected first and removed in a second loop, so the cache is not
			// changed while it is being enumerated. The prefix match ignores case.
			StringCollection cachesToRemove = new StringCollection();

			System.Collections.IDictionaryEnumerator cacheEnum =
				HttpRuntime.Cache.GetEnumerator();
			while( cacheEnum.MoveNext() )
			{
				string str = cacheEnum.Key.ToString();
				if( str.StartsWith( prefix, StringComparison.OrdinalIgnoreCase ) )
					cachesToRemove.Add( str );
			}

			foreach( string path in cachesToRemove )
			{
				HttpRuntime.Cache.Remove( path );
			}
		}

		/// <summary>
		/// Depth-first search that checks the root before its children and returns the first
		/// control whose ID equals id (case-sensitive). Returns null if none matches.
		/// </summary>
		public static Control FindControlRecursive( Control root, string id )
		{
			if( root.ID == id )
			{
				return root;
			}

			foreach( Control c in root.Controls )
			{
				Control t = FindControlRecursive( c, id );
				if( t != null )
				{
					return t;
				}
			}

			return null;
		}

		public static void ButtonAddConfirmation( WebControl control, string message )
		{
			// If the user cancels the browser confirm box, the handler returns false, which stops
			// the click from going further.
			control.Attributes.Add( "onclick", "if (confirm('" + message + "')) {} else {return false}" );
		}

		public static void PageAddMeta( Page page, string name, string content )
		{
			// Null or empty content is replaced by a single space, so the tag still carries a
			// non-empty content value. Needs a server-side head, because it adds to Page.Header.
			HtmlMeta metaTag = new HtmlMeta();
			metaTag.Name = name;
			if( !string.IsNullOrEmpty( content ) )
				metaTag.Content = content;
			else
				metaTag.Content = " ";
			page.Header.Controls.Add( metaTag );
		}

		/// <summary>
		/// Returns path on server from relative path.
		/// Example: GetLocalPath("Logs")
		/// </summary>
		/// <param name="relativePath">Relative path no backslashes</param>
		/// <returns>Full path</returns>
		public static string GetLocalPath( string relativePath )
		{
			// The input is trimmed, and "~/" is added unless it is already there. For example,
			// "Logs" and "~/Logs" both map through "~/Logs".
			if( relativePath.Trim().StartsWith( "~/" ) )
				return HttpContext.Current.Server.MapPath( relativePath.Trim() );
			else
				return HttpContext.Current.Server.MapPath( "~/" + relativePath.Trim() );
		}

		/// <summary>
		/// filename is the name of the file that will be outputed as an attachment
		/// </summary>
		/// <param name="app"></param>
		/// <param name="stream"></param>
		/// <param name="filename"></param>
		/// <param name="ex"></param>
		public static void CreateExportFile( HttpApplication app, MemoryStream stream, string filename, out Exception ex )
		{
			// Forwards to the Stream overload; the memory stream is closed there too.
			CreateExportFile( app, (Stream)stream, filename, out ex );
		}

		/// <summary>
		/// Writes the stream to the response as a download in 10000-byte chunks. A 25000-byte
		/// stream goes out as 10000, 10000 and 5000 bytes. Errors inside the try are returned
		/// through ex instead of thrown. The stream is closed in every case, so the caller cannot
		/// reuse it afterwards.
		/// </summary>
		public static void CreateExportFile( HttpApplication app, Stream stream, string filename, out Exception ex )
		{
			// Make 10kb buffer
			byte[] buff = new byte[ 10000 ]; // should be plenty and wont cause memory issues
			stream.Flush();
			ex = null;

			try
			{
				// do stream business
				stream.Position = 0;  // Seek from the begining
				long dataToRead = stream.Length;

				// Response fiddling begins
				app.Response.Clear();
				app.Response.ContentType = "application/octet-stream";
				app.Response.AddHeader( "Content-Disposition", "attachment; filename=\"" + filename + "\"" );
				app.Response.AddHeader( "Content-Length", stream.Length.ToString() );
				while( dataToRead > 0 )
				{
					// Verify that the client is connected.
					if( app.Response.IsClientConnected )
					{
						// fill in the buffer
						int read = stream.Read( buff, 0, 10000 );

						// output it
						app.Response.OutputStream.Write( buff, 0, read );
						app.Response.Flush();
						// blank out the buffer
						buff = new byte[ 10000 ];
						dataToRead -= read;
					}
					else
					{
						// If the client has gone, setting a negative count ends the loop;
						// CompleteRequest still runs.
						dataToRead = -1;
					}
				}

				// Makes ASP.NET skip the remaining pipeline events and go to EndRequest, so no
				// further handler output is added after the file bytes.
				app.CompleteRequest();
			}
			catch( Exception e )
			{
				ex = e;
			}
			finally
			{
				if( stream != null )
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Runs only when CanonicalizationLayout is true. It uses the configured canonical store if
		/// that store carries the page's content, and otherwise the first available store. The link
		/// is added only when that store differs from the current one, so the canonical store's own
		/// page gets no tag. The href is the store's storefront URL followed by pageAndQueryUrl as
		/// given. If that lookup throws, it retries with the fixed store ID "1".
		/// </summary>
		public static void PageCannonicalization( Page page, string pageAndQueryUrl, Culture culture )
		{
			bool isCanonicalizationEnabled = DataAccessContext.Configurations.GetBoolValue( "CanonicalizationLayout" );
			string canonStoreID = DataAccessContext.Configurations.GetValue( "CanonicalizationStore" );
			if( isCanonicalizationEnabled )
			{
				StoreRetriever storeRetriever = new StoreRetriever();
				IList<string> storeIDList = GetAvailableStoreIDList( storeRetriever, culture, pageAndQueryUrl );

				string currentStoreID = storeRetriever.GetCurrentStoreID();
				string newCanonStoreID = canonStoreID;

				// The selected canon store ID is not available, use the first store detail as URL
				if( !IsCanonStoreIDAvailable( storeIDList, canonStoreID ) )
				{
					newCanonStoreID = storeIDList[0];
				}

				if( !newCanonStoreID.Equals( currentStoreID ) )
				{
					HtmlLink linkTag = new HtmlLink();
					linkTag.Attributes.Add( "rel", "canonical" );
					try
					{
						linkTag.Href = storeRetriever.GetStorefrontUrlByStoreID( newCanonStoreID ) + pageAndQueryUrl;
					}
					catch
					{
						linkTag.Href = storeRetriever.GetStorefrontUrlByStoreID( "1" ) + pageAndQueryUrl;
					}
					page.Header.Controls.Add( linkTag );
					// The newline only puts the link tag on its own line in the rendered head
					// markup.
					page.Header.Controls.Add( new LiteralControl( Environment.NewLine ) );
				}
			}
		}
	}
}
