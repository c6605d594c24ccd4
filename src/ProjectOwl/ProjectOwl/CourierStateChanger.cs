/*
 * Maps a courier's free-text status to a CourierState by substring checks taken in a fixed order.
 * The first branch that matches wins, and text matching none of them gives Unknown.
 */
using System;

namespace ProjectOwl
{
    /// <summary>
    /// Because of some international languages, it need well define state string changing.
    /// </summary>
    static class CourierStateChanger
    {
        public static CourierState StateChange(string state)
        {
            // Order matters: "터미널입고" also contains "입고", yet it returns GetOffToTrunk because that
            // branch is tested before Storaged. The checks are case-sensitive, and a null state
            // throws.
            if (state.IndexOf("집하") >= 0 || state.IndexOf("집화") >= 0)
                return CourierState.Picking;
            else if (state.IndexOf("상차") >= 0 || state.IndexOf("터미널출고") >= 0 || state.IndexOf("IN") >= 0)
                return CourierState.GetOnToTrunk;
            else if (state.IndexOf("하차") >= 0 || state.IndexOf("터미널입고") >= 0 || state.IndexOf("OUT") >= 0)
                return CourierState.GetOffToTrunk;
            else if (state.IndexOf("출발") >= 0 || state.IndexOf("사원출고") >= 0 || state.IndexOf("배송출고") >= 0)
                return CourierState.DeliveryStart;
            else if (state.IndexOf("입고") >= 0)
                return CourierState.Storaged;
            else if (state.IndexOf("완료") >= 0)
                return CourierState.DeliveryComplete;
            else
                return CourierState.Unknown;
        }
    }
}
