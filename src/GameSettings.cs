/*
 * Holds gameplay tuning values marked for DataContract and [Serializable] serialization, with coin
 * rewards listed per ring counting outward from the center.
 */
using System;
using System.Runtime.Serialization;

[DataContract]
[Serializable]
public class GameSettings
{
	[DataMember]
	public float rotation_speed;
	[DataMember]
	public float fly_time;
	[DataMember]
	public float color_multiplicator;
	[DataMember]
	public float game_over_delay;
	[DataMember]
	public float delay_before_shooting;
	[DataMember]
	public float success_show_range_z;
	[DataMember]
	public float success_show_range_y;
	[DataMember]
	public float time_to_change_speed;
	[DataMember]
	public float time_to_wait;
	[DataMember]
	public int start_buyout;
	[DataMember]
	public int reward_for_amazing;
	/// <summary>
	/// Defaults to ten zeros; loaded data can replace it with an array of any length.
	/// </summary>
	[DataMember]
	public int[] coins_per_ring_from_center = new int[10];

	[DataMember]
	public float topTarget;
	[DataMember]
	public float botTarget;
	[DataMember]
	public float springStartTarget;
	[DataMember]
	public float springEndTarget;

	[DataMember]
	public float label_show_delay;
    [DataMember]
    public float restart_show_delay;
	[DataMember]
	public float speed_change_after_buyout;

	public int GetCoinsCountForRing(int indexOfScoreInConfig)
    {
		// Indices past the end pay nothing: with the ten-entry default, index 10 returns 0 instead
		// of throwing.
		if(indexOfScoreInConfig >= coins_per_ring_from_center.Length)
        {
			return 0;
        }
		return coins_per_ring_from_center[indexOfScoreInConfig];
    }
}
