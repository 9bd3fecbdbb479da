/*
 * Two test user choices, numbered 0 and 1.
 */
namespace zenmetor.Telbeto {
    public enum TestUser : int {
        TESTUSER_1 = 0,
        TESTUSER_2 = 1,
    }
}
