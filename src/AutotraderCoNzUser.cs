/*
 * Wraps a single user data record in a settable Data property and adds no logic of its own.
 */
namespace Obsalin {
    public class AutotraderCoNzUser {
        public AutotraderCoNzUserData Data { get; set; }
    }
}
