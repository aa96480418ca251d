/*
 * Module names as constants; DocumentModule equals the literal the view models use for event and
 * message lookup.
 */
namespace Teleprompter.Models
{
    public class ModuleDef
    {
        public const string DocumentModule = "DocumentModule";
        public const string ControllerModule = "ControllerModule";
        public const string VerificationModule = "VerificationModule";
    }
}
