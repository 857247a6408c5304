/*
 * Lists per-file synchronization instructions; every nonzero value is a distinct power of two, and
 * NONE is zero.
 */
namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Instructions for a file during synchronization.
    /// </summary>
    public enum csync_instructions_e
    {
        CSYNC_INSTRUCTION_NONE = 0,
        CSYNC_INSTRUCTION_EVAL = 1,
        CSYNC_INSTRUCTION_REMOVE = 2,
        CSYNC_INSTRUCTION_RENAME = 4,
        /// <summary>
        /// Out of numeric order: 2048 sits above ERROR (256), leaving 512 and 1024 unused.
        /// </summary>
        CSYNC_INSTRUCTION_EVAL_RENAME = 2048,
        CSYNC_INSTRUCTION_NEW = 8,
        CSYNC_INSTRUCTION_CONFLICT = 16,
        CSYNC_INSTRUCTION_IGNORE = 32,
        CSYNC_INSTRUCTION_SYNC = 64,
        CSYNC_INSTRUCTION_STAT_ERROR = 128,
        CSYNC_INSTRUCTION_ERROR = 256
    }
}
