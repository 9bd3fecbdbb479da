/*
 * Serializable record for one tutorial entry: an id, a prerequisite id, per-role start and finish
 * trigger id strings, timing values and a once-only flag. StartIds and FinishIds read the current
 * role from the account profile on every call, so they return the strings for whichever role is
 * active at that moment.
 */
using System;

[Serializable]
public class TutorialLevel
{
	/// <summary>
	/// 唯一的文件Id
	/// </summary>
	public string _id = string.Empty;

	/// <summary>
	/// 前置Id，必须先完成该章节
	/// </summary>
	public string _preId = string.Empty;

	/// <summary>
	/// 开始的触发器
	/// </summary>
	public string _startIds_mage = string.Empty;
    public string _startIds_warrior = string.Empty;
    public string _startIds_monk = string.Empty;
	/// <summary>
	/// 结束的触发器
	/// </summary>
	public string _finishIds_mage = string.Empty;
    public string _finishIds_warrior = string.Empty;
    public string _finishIds_monk = string.Empty;
    /// <summary>
	/// 进入后，_start_time秒执行该教程
	/// </summary>
	public float _start_time = 100000.0f;

	/// <summary>
	/// 结束后，_finish_time秒执行该教程
	/// </summary>
	public float _finish_time = 3.0f;
    /// <summary>
    /// 理论上同一类型教程只会出现一次
    /// </summary>
    public bool _only_once = false;

    public string StartIds
    {
        get
        {
            int role = PlayerInfoManager.Singleton.AccountProfile._curRole;
            // Role 0 gives the mage string and 1 gives warrior. Any other value, including
            // negatives, falls through to monk; for example, role 2 returns _startIds_monk.
            if (role == 0)
            {
                return _startIds_mage;
            }
            else if (role == 1)
            {
                return _startIds_warrior;
            }
            else
            {
                return _startIds_monk;
            }
        }
    }
    public string FinishIds
    {
        get
        {
            // Uses the same role mapping as StartIds.
            int role = PlayerInfoManager.Singleton.AccountProfile._curRole;
            if (role == 0)
            {
                return _finishIds_mage;
            }
            else if (role == 1)
            {
                return _finishIds_warrior;
            }
            else
            {
                return _finishIds_monk;
            }
        }
    }
}
