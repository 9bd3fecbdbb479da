/*
 * Calendar event states from ACTIVE through CONSUMING to CONSUMED, numbered 0 to 2.
 */
namespace zenmetor.Telbeto {
    public enum CalendarEventState : int {
        ACTIVE = 0,
        CONSUMING = 1,
        CONSUMED = 2,
    }
}
