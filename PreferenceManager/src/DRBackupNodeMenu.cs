/// <summary>
/// Tick states as DRApp and DRPrefItem store them: 0 clear, 1 ticked.
/// </summary>
enum DRBackupNodeMenu
{
    eStateUnchecked = 0,
    eStateCheckedBlack = 1
}
