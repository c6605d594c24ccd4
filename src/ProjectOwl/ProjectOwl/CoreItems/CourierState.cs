/*
 * Lists the delivery stages a parcel can be in; Unknown is zero, the enum's default.
 */
namespace ProjectOwl
{
    public enum CourierState : int
    {
        Unknown = 0, Picking, Storaged, GetOnToTrunk, GetOffToTrunk, DeliveryStart, DeliveryComplete
    }
}
