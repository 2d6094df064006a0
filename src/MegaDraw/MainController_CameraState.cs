/*
 * Three camera views: ShowImage, ShowPlayers and ShowNumbers, declared in that order.
 */
namespace MegaDraw {
    public enum MainController_CameraState {
        ShowImage,
        ShowPlayers,
        ShowNumbers,
    }
}
