/*
 * A dismissable tutorial message box. On start it pushes its Back handler onto the back-key stack,
 * if a manager exists. The back key and the OK button both pop that entry and close the box
 * through the message box manager. OK also clears the endless-level continue flag and enters the
 * level stored in EnterLevelIndex.
 */
using UnityEngine;
using System.Diagnostics;

public class TowerTutorialText : MonoBehaviour
{
    #region Variables
    public int EnterLevelIndex {get;set;}
    #endregion

    #region UnityMethods
    void Start()
    {
        if(BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Push(this,gameObject,Back,System.Reflection.MethodBase.GetCurrentMethod().Name,new StackFrame(0,true).GetFileLineNumber());
        }
    }
    #endregion
    #region Methods
    void Back()
    {
        if(BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();   
        }
        UIMessageBoxManager.Instance.CloseTowerTutorialText(gameObject);   
    }
    #endregion
    #region UICallbacks
    void OnClickOK()
    {
        if(BackKeyManager.Instance)
        {
            BackKeyManager.Instance.Pop();   
        }
        EndlessLevel._isContinue = false;
        UISurvivalMode.EnterLevel(EnterLevelIndex);
        
        UIMessageBoxManager.Instance.CloseTowerTutorialText(gameObject);
    }
    void OnActivateWarn(bool isSelected)
    {
        // The toggle state goes straight into the tutorial-finished setting.
        TowerManager.Instance.SetTowerTutorialFinised(isSelected);
    }
    #endregion
}
