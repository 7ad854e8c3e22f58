/*
 * Supplies one shared version policy that reports the active product variant, its display title
 * and whether registration is supported. Callers go through PolicyLibrary.instance(), which
 * creates the policy on its first call and returns that same object afterwards.
 */
namespace CalbeVik
{
    public class PolicyLibrary {
        static VersionPolicy m_CurrentPolicy;
        private static void createInstance()
        {
            // The variant is fixed here: instance() only ever creates GoingChasewPolicy, never
            // JudicialChasewPolicy.
            m_CurrentPolicy = new GoingChasewPolicy();
        }

        public static VersionPolicy instance() {
            if (m_CurrentPolicy == null)
            {
                createInstance();
            }

            return m_CurrentPolicy;
        }
    }

    public abstract class VersionPolicy
    {
        public enum PolicyVersion
        {
            JudicialChasew,
            GoingChasew
        };

        public abstract PolicyVersion getVersion { get; }
        public abstract string getVersionTitle { get; }

        /// <summary>
        /// Each concrete policy hard-codes this flag: GoingChasewPolicy returns true,
        /// JudicialChasewPolicy false.
        /// </summary>
        public abstract bool isSupportRegister { get; }
    }

    class JudicialChasewPolicy :VersionPolicy
    {
        public override PolicyVersion getVersion
        {
            get { return PolicyVersion.JudicialChasew; }
        }
        public override string getVersionTitle
        {
            get { return "範例機關智慧型輸入法Ⅲ"; }
        }

        public override bool isSupportRegister
        {
            get { return false; }
        }
    }

    class GoingChasewPolicy : VersionPolicy
    {
        public override PolicyVersion getVersion
        {
            get { return PolicyVersion.GoingChasew; }
        }
        public override string getVersionTitle
        {
            get { return "自然輸入法追音版"; }
        }

        public override bool isSupportRegister
        {
            get { return true; }
        }
    }
}
