/*
 * Carries an achievement update to event handlers: the achievement objects, update and reward
 * flags, progress and amount.
 */
using BrineTor.Models;
using System;

public class AchievementUpdatedEventArgs : EventArgs
{
    public UserAchievementObject UpdatedUserAchievementObject { get; set; }
    public UserAchievementObject UserAchievementObject { get; set; }
    public bool IsUpdate { get; set; }
    public bool IsReward { get; set; }
    public int CurrentProgress;
    public int Amount;
}
