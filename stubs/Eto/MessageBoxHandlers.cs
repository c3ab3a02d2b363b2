// Stand-in for the GUI toolkit's platform: the handlers a message box is made of (label, image, button, layouts, dialog, bitmap).
// Each keeps what is set on it; a dialog prints its title, text and buttons, and presses the button whose text is the next
// line of standard input (an empty line or the end of input presses the default button).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Eto.Forms;

namespace EtoPlatform
{
    public static class MessageBoxHandlers
    {
        public static void Add(Eto.Platform platform)
        {
            foreach (var type in new[] { typeof(Label.IHandler), typeof(ImageView.IHandler), typeof(Button.IHandler), typeof(Panel.IHandler),
                                         typeof(TableLayout.IHandler), typeof(Dialog.IHandler), typeof(Eto.Drawing.Bitmap.IHandler), typeof(Screen.IScreensHandler), typeof(Screen.IHandler), typeof(Application.IHandler) })
                platform.Add(type, () => new Handler(type).GetTransparentProxy());
            if (Application.Instance is null) new Application(platform);
        }

        /// <summary>Any handler interface: properties hold what is set, controls are enabled and visible, a screen asked for is made, other calls do nothing, ShowModal answers the dialog.</summary>
        sealed class Handler : RealProxy
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public Handler(Type type) : base(type) { }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                object result = null;
                if (method.Name.StartsWith("set_") && call.ArgCount == 1) values[method.Name.Substring(4)] = call.Args[0];
                else if (method.Name.StartsWith("get_") && !values.TryGetValue(method.Name.Substring(4), out result))
                    result = method.Name == "get_Enabled" || method.Name == "get_Visible" ? (object)true : null;
                else if (method.Name == "ShowModal") ShowModal();
                if (result is null && method.ReturnType == typeof(Screen)) result = new Screen();
                if (result is null && method.ReturnType.IsValueType && method.ReturnType != typeof(void)) result = Activator.CreateInstance(method.ReturnType);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }

            void ShowModal()
            {
                var dialog = values.TryGetValue("Widget", out var widget) ? widget as Dialog : null;
                Console.WriteLine($"dialog: {dialog?.Title}");
                if (dialog is Eto.Forms.ThemedControls.ThemedMessageBox box) Console.WriteLine(box.Text?.TrimEnd());
                var buttons = dialog is null ? new List<Button>() : dialog.PositiveButtons.Concat(dialog.NegativeButtons).ToList();
                Console.WriteLine($"dialog buttons: {string.Join(", ", buttons.Select(x => x.Text))}");
                var answer = Console.In.ReadLine()?.Trim();
                var button = buttons.FirstOrDefault(x => string.Equals(x.Text, answer, StringComparison.OrdinalIgnoreCase)) ?? dialog?.DefaultButton;
                Console.WriteLine($"dialog answer: {button?.Text ?? "none"}");
                button?.PerformClick();
            }
        }
    }
}
