public enum EUnitAllianceType
{
    Human,
    Defender,
    Runner,
    Tank
}
