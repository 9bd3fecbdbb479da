/*
 * Error codes numbered 0 to 72 in one flat list, grouped by name into transaction, request,
 * session, player and credential, group, mail and chat, leaderboard, receipt and IAP, file and
 * connection errors. NO_ERROR is 72, so a default-initialised value reads as DUPLICATE_TRANSACTION
 * rather than as no error.
 */
namespace zenmetor.Telbeto {
    public enum ErrorType : int {
        DUPLICATE_TRANSACTION = 0,
        DUPLICATE_TRANSACTION_FAILURE = 1,
        DUPLICATE_TRANSACTION_SUCCESS = 2,
        DUPLICATE_TRANSACTION_WAITING = 3,
        UNKNOWN_ERROR = 4,
        CANNOT_PROCESS_REQUEST = 5,
        INVALID_REQUEST_MESSAGE = 6,
        INVALID_GAMEID = 7,
        INVALID_PLAYERID = 8,
        INVALID_REQUEST_DEPRECATED = 9,
        INVALID_REQUEST_PARAMETERS = 10,
        INVALID_SESSION = 11,
        SESSION_EXPIRED = 12,
        USER_NOT_FOUND = 13,
        PLAYER_ALREADY_EXISTS = 14,
        PLAYER_NOT_FOUND = 15,
        ACCOUNT_NAME_TAKEN = 16,
        AUTHENTICATION_FAILURE = 17,
        CREDENTIAL_NOT_FOUND = 18,
        UNSUPPORTED_ACCOUNT_TYPE = 19,
        CREATE_PLAYER_ERROR = 20,
        RETIRE_PLAYER_ERROR = 21,
        INVALID_MATCH_MAKER_NAME = 22,
        CREDENTIAL_ALREADY_ATTACHED_TO_SAME_PLAYER = 23,
        CREDENTIAL_ATTACHED_TO_DIFFERENT_PLAYER = 24,
        RESOLVE_CONFLICT_ERROR = 25,
        FACEBOOK_CREDENTIAL_VALIDATION_ERROR = 26,
        CURRENT_NICKNAME_INVALID = 27,
        PLAYER_ATTACHED_TO_DIFFERENT_CREDENTIAL = 28,
        INVALID_EMAIL = 29,
        INVALID_PASSWORD = 30,
        LOCK_EXISTS = 31,
        GROUP_ALREADY_EXISTS = 32,
        GROUP_DOES_NOT_EXIST = 33,
        UNKNOWN_MAIL_RECEIPENT = 34,
        INVALID_MAIL_ID = 35,
        UNKNOWN_CHAT_RECEIPENT = 36,
        PLAYER_MUTED = 37,
        PLAYER_NOT_JOINED_ROOM = 38,
        LEADERBOARD_SERVER_DOWN = 39,
        LEADERBOARD_NO_DATA = 40,
        /// <summary>
        /// ALREADY_CONSUMED at 41 and IAP_ALREADY_CONSUMED at 56 are two distinct values.
        /// </summary>
        ALREADY_CONSUMED = 41,
        RECEIPT_NOT_FOUND = 42,
        BAD_PLAYER_ID = 43,
        UNKNOWN_PRODUCT = 44,
        /// <summary>
        /// NOT_VALID through RETRIEVED_PLAYER_MISMATCH share their names with
        /// ValidateIapReceiptResult, but the numbers differ: for example, NOT_VALID is 45 here and
        /// 1 there.
        /// </summary>
        NOT_VALID = 45,
        DECODE_FAILED = 46,
        BAD_BID = 47,
        RETRIEVED_BID_MISMATCH = 48,
        VERIFY_EXCEPTION = 49,
        RETRIEVED_PLAYER_MISMATCH = 50,
        INVALID_IAP_RECEIPT_VERIFICATION_URL = 51,
        IAP_INVALID = 52,
        IAP_GAME_MISMATCH = 53,
        IAP_PLAYER_MISMATCH = 54,
        IAP_DOES_NOT_EXIST = 55,
        IAP_ALREADY_CONSUMED = 56,
        IAP_CONSUME_FAILED = 57,
        IAP_PARSE_FAILED = 58,
        FILE_EXISTS = 59,
        NON_UNIQUE = 60,
        FILE_TRANSFER_ERROR = 61,
        FILE_NOT_FOUND = 62,
        QUEUE_FULL = 63,
        ITEMS_NOT_AVAILABLE = 64,
        URBAN_AIRSHIP_KEY_OR_SECRET_NOT_AVAILABLE = 65,
        INVALID_PARAMETERS = 66,
        TIMEOUT = 67,
        CANCELLED = 68,
        NOT_CONNECTED = 69,
        EXCEPTION = 70,
        SEND_ERROR = 71,
        /// <summary>
        /// Every value is written out explicitly, so a new member needs its own unused number; 73
        /// is the next free one.
        /// </summary>
        NO_ERROR = 72,
    }
}
