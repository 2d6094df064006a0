/*
 * Gallery slot states: empty, saved but unfinished, saved and finished, or locked.
 */
namespace TortaVo {
    public enum GalleryStates {
        Empty,
        WithSaveNotFinished,
        WithSaveFinished,
        Locked,
    }
}
