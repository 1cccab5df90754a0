// Stand-in for I2 Localization's ScriptLocalization (I2.Loc): no translation tables, so the fallback or the term is returned.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>The term itself, as there is no translation table.</summary>
        public static string Get(string Term)
        {
            return Term;
        }

        /// <summary>The fallback when it is not null or empty, else the term. FixForRTL is accepted and ignored.</summary>
        public static string GetOrTerm(string Term, string OverrideTerm = null, bool FixForRTL = true)
        {
            return string.IsNullOrEmpty(OverrideTerm) ? Term : OverrideTerm;
        }
    }
}
