/*
 * Tests how sessions share a connection, the Config options and the default locale they back, and
 * that GenericUppercase ignores the thread's culture. Test parallelisation is turned off for the
 * whole assembly because Config is shared by all tests and is set here.
 */
using System.Globalization;
using System.Threading;
using FendeVel.QKB;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FendeVel.QKB.Tests
{
	public class ConnectionTests
	{
		[Fact]
		public void ReadSessionsShareAConnectionAndEditSessionsNeedItAlone()
		{
			using (var kb = new SampleKnowledgeBase())
			{
				// Read sessions on one connection can coexist, but an edit session on that
				// connection is refused while they exist.
				IConnection connection = kb.Connect();
				ISession first = connection.CreateSession(false);
				ISession second = connection.CreateSession(false);
				Assert.False(first.IsEdit);
				Assert.Same(connection, second.Connection);
				Assert.Same(first.QKB, first.QKB);
				Assert.Equal("Other sessions active.", Assert.Throws<QKBException>(() => connection.CreateSession(true)).Comment);

				// A second connection may open an edit session, and after that it refuses a read
				// session.
				IConnection other = kb.Connect();
				Assert.True(other.CreateSession(true).IsEdit);
				Assert.Equal("Edit session already active.", Assert.Throws<QKBException>(() => other.CreateSession(false)).Comment);
			}
		}

		[Fact]
		public void ConfigKeepsEachOptionApartAndBacksTheDefaultLocale()
		{
			Config.Set(Config.Option.LibraryPath, "/libraries");
			Config.Set(Config.Option.QKBPath, "/qkb");
			Assert.Equal("/libraries", Config.Get(Config.Option.LibraryPath));
			Assert.Equal("/qkb", Config.Get(Config.Option.QKBPath));
			// An option that was never set reads as null.
			Assert.Null(Config.Get(Config.Option.CompatVer));

			using (var kb = new SampleKnowledgeBase())
			{
				IQKB qkb = kb.Open().QKB;
				// Setting DefaultLocaleName writes the DefaultLocName option, and setting the
				// option changes what the property reads. The property is set back to null at the
				// end so later tests start without a default.
				qkb.DefaultLocaleName = "en-US";
				Assert.Equal("en-US", Config.Get(Config.Option.DefaultLocName));
				Config.Set(Config.Option.DefaultLocName, "en");
				Assert.Equal("en", qkb.DefaultLocaleName);
				qkb.DefaultLocaleName = null;
			}
		}

		[Fact]
		public void GenericUppercaseIgnoresTheCulture()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Under tr-TR, culture-aware upper case turns i into a dotted capital I;
			// GenericUppercase still has to give a plain I.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
			try
			{
				using (var kb = new SampleKnowledgeBase())
					Assert.Equal("ISTANBUL 7B", kb.Open().QKB.GenericUppercase("istanbul 7b"));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
