/*
 * Defines an abstract version policy that reports an enum version and a display title, with two
 * fixed implementations. PolicyLibrary keeps one shared policy in a static field and creates it on
 * first request.
 */
using Go9Util;
using System.Runtime.CompilerServices;

namespace Go9ManualAddIme
{
	public abstract class VersionPolicy
	{
		public enum PolicyVersion
		{
			JudicialChasew,
            GoingChasew
		}

		public abstract VersionPolicy.PolicyVersion getVersion { get; }

		public abstract string getVersionTitle { get; }
	}

	internal class GoingChasewPolicy : VersionPolicy
	{
		public override VersionPolicy.PolicyVersion getVersion
		{
			get
			{
				return VersionPolicy.PolicyVersion.GoingChasew;
			}
		}
		
        public override string getVersionTitle
		{
			get
			{
				return "自然輸入法追音版";
			}
		}
	}

	internal class JudicialChasewPolicy : VersionPolicy
	{
		public override VersionPolicy.PolicyVersion getVersion
		{
			get
			{
				return VersionPolicy.PolicyVersion.JudicialChasew;
			}
		}

		public override string getVersionTitle
		{
			get
			{
				return "司法院智慧型輸入法Ⅲ";
			}
		}
	}
	
	public class PolicyLibrary
	{
		/// <summary>
		/// This field is shared by every caller. It stays null until instance() is first called,
		/// then holds the policy that every later call returns.
		/// </summary>
		private static VersionPolicy m_CurrentPolicy;

        public PolicyLibrary()
        {
        }

		/// <summary>
		/// This always builds a GoingChasewPolicy, so instance() reports PolicyVersion.GoingChasew
		/// and that class's title.
		/// </summary>
		private static void createInstance()
		{
			m_CurrentPolicy = new GoingChasewPolicy();
		}

		public static VersionPolicy instance()
		{
			// Only the first call creates the policy; later calls return the same object.
			if (m_CurrentPolicy == null)
			{
				PolicyLibrary.createInstance();
			}
			return PolicyLibrary.m_CurrentPolicy;
		}
	}
}
