/*
 * Root view controller that publishes itself and a full-size container view for other code to use,
 * and adds an MPVolumeView off screen.
 */
using MediaPlayer;
using UIKit;

namespace Shared
{
    public class BaseViewController : UIViewController
    {
        public static BaseViewController Instance;


        public static MPVolumeView MPVolumeView { get; internal set; }

        public override void ViewDidLoad()
        {
            // The most recently loaded controller replaces any earlier one here.
            Instance = this;
            base.ViewDidLoad();

            // The container is sized from the view's frame at load time and is shared through
            // Application.RootFrameLayout.
            UIView rootFrameLayout = new UIView(new CoreGraphics.CGRect(0, 0, this.View.Frame.Width, this.View.Frame.Height));
            this.View.AddSubview(rootFrameLayout);

            Application.RootFrameLayout = rootFrameLayout;


            // The volume view has zero size and sits off screen, but it is left unhidden and in
            // the view hierarchy. Other code reaches it through the static property.
            MPVolumeView = new MPVolumeView(new CoreGraphics.CGRect(-100, -100, 0, 0))
            {
                Hidden = false,

            };


            this.View.AddSubview(MPVolumeView);
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }

    }
}
