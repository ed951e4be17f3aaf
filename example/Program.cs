// The start: does iOS's part of launching the app shell, puts one small screen on the main page and
// prints each view's type, frame and text.
using System;
using Shared;
using UIKit;

BaseApplicationDelegate.FinishedLaunchingAction = (application, launchOptions) =>
{
    var window = new UIWindow(UIScreen.MainScreen.Bounds) { RootViewController = new BaseViewController() };
    window.MakeKeyAndVisible();
};
UIApplication.Main(args, null, typeof(BaseApplicationDelegate));

var list = new VerticalScrolViewLayout();
Application.MainPage.AddChidren(list);
list.AddChidren(new TextView { Height = 40, Text = "Hello from the toolkit" });
list.AddChidren(new Button { Height = 44, Text = "Press me" });

void print(View view, string text, string indent)
{
    Console.WriteLine($"{indent}{view.GetType().Name} X={view.X} Y={view.Y} Width={view.Width} Height={view.Height}{(text == null ? "" : " Text=\"" + text + "\"")}");
}

Console.WriteLine($"Screen {Application.CurrentWidth}x{Application.CurrentHeight}");
print(list, null, "");
for (int i = 0; i < list.ChildrenCount; i++)
{
    var child = list.GetChildren(i);
    print(child, (child as TextView)?.Text ?? (child as Button)?.Text, "  ");
}
