/*
 * Adds no members to ProgressReaderShortcut; only the type is new.
 */
using NaughtyAttributes;

public class ShellDepositProgressReader : ProgressReaderShortcut
{
}
