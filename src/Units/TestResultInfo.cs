/*
 * Holds one test outcome, passed with an empty reason by default.
 */
using Mellaza.Configurations;
using Mellaza.Managers;

namespace Mellaza.Units
{
    class TestResultInfo
    {
        public bool IsPassed = true;
        public string Reason = "";

    }
}
