namespace IntraOralUsbSDK
{
    // The thread that an SDK dialog belongs to.
    public enum tThreadNb
    {
        TNb_1 = 1,
        TNb_2 = 2
    }
}
