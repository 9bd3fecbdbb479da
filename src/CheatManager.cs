/*
 * Groups debug switches, counters and tuning values as public static fields, so any code can read
 * or change them without an instance of this component. Because they are static, they keep their
 * values across scene loads for the life of the app domain, whatever happens to the component
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheatManager : MonoBehaviour
{
    public static string _dpsInfo = string.Empty;

    public static bool showDamageForEachAttack = false;
    public static bool showCalculationProcessOfAttack = false;

    public static bool _clientCheck = true;

    public static bool _chargeWithNoKeyHold = false;

    public static bool _showAttackInfo = false;

    public static bool _lockCamera;
    public static int _flashMode = 0;
    public static bool _gachaShowId = false;
    public static float _cheatTouch = 10f;

    public static bool _dpsCount = false;

    public static int _hitCount = 0;

    public static float _hitTime = 0f;

    public static float _damageTotal = 0f;

    public static bool showBattleHud = true;

    public static float _netDelay = -0.3f;
    public static bool _displayBattleUI = true;

    public static bool isCheckSplashText = false;

    public static bool isShowLoadingInCheat = false;
    public static int loadingTipIndex = 0;
    public static List<string> loadingTipList;

    public static bool _displayEventDebug;
}
