// The menus' part of the scenes (issue 7): what a designer sets on the main menu, profile,
// settings, level, car and hat screens, the scene's own button wiring, and the showroom's camera
// positions in the menu level.
using System.Reflection;
using Crossing.Cameras;
using Crossing.Interface;
using Crossing.Levels.Traffic;
using cydarel.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;

namespace Crossing.Host
{
    public static partial class Scenes
    {
        static partial void AddToMainMenus(GameMenu menu)
        {
            MainScreen main = menu.GetComponentInChildren<MainScreen>(true);
            main.CameraPosition = "Menu";
            // Passing false keeps the button's local position, rotation and scale relative to its
            // new parent instead of keeping its world placement.
            main.UpdateButton.transform.SetParent(main.UpdateParent.transform, false);
            BuildConsentPopup(main);
            Button settingsButton = Make.Button("SettingsButton", main.transform);
            // The listener runs on every click and asks the menu to change to the settings screen.
            settingsButton.onClick.AddListener(() => menu.ChangeScreen<SettingsScreen>(true));

            ProfileScreen profile = menu.GetComponentInChildren<ProfileScreen>(true);
            profile.CameraPosition = "Menu";
            profile.SavingText.text = "SAVING...";

            SettingsScreen settings = menu.GetComponentInChildren<SettingsScreen>(true);
            settings.CameraPosition = "Menu";
            settings.InputTypeButtonFormat = "INPUT: {0}";
            settings.GifsButtonFormat = "GIFS: {0}";
            settings.AnalyticsButtonFormat = "ANALYTICS: {0}";
            settings.QualityFormat = "QUALITY: {0}";
            // Drop needs each name to be a public field that Make.Fill has already filled. A null
            // value or a missing field throws.
            Drop(settings, "EveryplayButton", "ShadowQualityButton", "AntialiasingButton", "AmbientOcclusionButton",
                "DepthOfFieldButton", "TonemappingButton", "MotionBlurButton");
            // Make.Add reuses any AntiAliasing already on the camera's object.
            Make.Add<AntiAliasing>(Object.FindObjectOfType<CrossingCamera>().gameObject);

            // Levels[0] is the City level, since RegisterLevels adds it first. Its collectable id
            // matches the Golden Cone placed in BuildStreet.
            Levels[0].Instance.Collectables = new[] { "city-golden-cone" };
            LevelsScreen levels = menu.GetComponentInChildren<LevelsScreen>(true);
            levels.CameraPosition = "Levels";
            ChooseCarScreen cars = menu.GetComponentInChildren<ChooseCarScreen>(true);
            // BuyLooks writes through Make.Set, which reaches private setters and fields as well.
            BuyLooks(cars);
            ChooseAttachmentScreen hats = menu.GetComponentInChildren<ChooseAttachmentScreen>(true);
            hats.CameraPosition = "Hat";
            hats.EmptyAttachmentName = "No hat";
            hats.EmptyAttachmentDescription = "Just you and the wind.";
            BuyLooks(hats);

            // Each screen enters with a transition; held input waits while it runs.
            foreach (BaseMenuScreen screen in new BaseMenuScreen[] { main, profile, settings, levels, cars, hats })
            {
                // These screens get only enter tweens. The end-of-run screens also get a tween
                // that shrinks them to zero on leaving.
                screen.EnterTweens.Add(ScaleTween(screen.transform, Vector3.one));
            }
        }

        /// <summary>The consent popup: hidden (scale 0) until the screen's enter tweens grow it; accepting shrinks it.</summary>
        private static void BuildConsentPopup(MainScreen main)
        {
            Transform popup = Make.Ui("Popup", main.transform).transform;
            // The popup starts at scale zero, so it is invisible until PopupEnterTweens grows it
            // to one.
            popup.localScale = Vector3.zero;
            Make.Ui("ConsentText", popup, typeof(Text)).GetComponent<Text>().text = "We collect anonymous analytics to improve the game.";
            // Putting the button under the popup makes it scale together with the popup.
            main.PopupButton.transform.SetParent(popup, false);
            main.PopupButton.GetComponentInChildren<Text>().text = "ACCEPT";
            main.PopupEnterTweens.Add(ScaleTween(popup, Vector3.one));
            main.PopupExitTweens.Add(ScaleTween(popup, Vector3.zero));
        }

        private static GoTweenSetup ScaleTween(Transform target, Vector3 scale)
        {
            // Every screen and popup tween uses this same 0.3 s local-scale setup. Only the target
            // and the end scale differ.
            GoTweenSetup setup = new GoTweenSetup { Property = GoTweenSetup.TweenProperty.LocalScale, Value = scale, Duration = 0.3f };
            setup.Targets.Add(target);
            return setup;
        }

        /// <summary>Removes UI elements that Make.Fill made for fields the designer left empty.</summary>
        private static void Drop(Component screen, params string[] fields)
        {
            foreach (string name in fields)
            {
                // GetField with no binding flags finds only public fields.
                FieldInfo field = screen.GetType().GetField(name);
                Object.DestroyImmediate(((Component)field.GetValue(screen)).gameObject);
                // Nulling the field after destroying the object leaves the screen holding no
                // reference to the destroyed element.
                field.SetValue(screen, null);
            }
        }

        /// <summary>The buy button's text and colour per store state.</summary>
        private static void BuyLooks(Component screen)
        {
            Make.Set(screen, "UnavailableButtonSetup", new ButtonSetup { Text = "UNAVAILABLE", Color = Color.gray });
            Make.Set(screen, "OwnedButtonSetup", new ButtonSetup { Text = "OWNED", Color = Color.green });
            Make.Set(screen, "AvailableButtonSetup", new ButtonSetup { Text = "BUY", Color = Color.yellow });
            Make.Set(screen, "BuyingButtonSetup", new ButtonSetup { Text = "BUYING...", Color = Color.gray });
            Make.Set(screen, "NotEnoughCoinsButtonSetup", new ButtonSetup { Text = "NOT ENOUGH COINS", Color = Color.red });
        }

        /// <summary>Camera positions that look at each showroom car ("player." + name) and at the two spawns.</summary>
        static partial void AddToMenuLevelMenus(Transform level)
        {
            GameObject positions = Make.Object("MenuPositions", level);
            foreach (PlayerMenuCar car in level.GetComponentsInChildren<PlayerMenuCar>())
            {
                MenuPosition(positions, "player." + car.Name, car.transform);
            }
            foreach (PlayerMenuSpawn spawn in level.GetComponentsInChildren<PlayerMenuSpawn>())
            {
                // The spawn used for attachments gives the "Hat" position and any other gives
                // "Levels". These are the CameraPosition strings set on the hat and level screens.
                MenuPosition(positions, spawn.AttachmentSpawn ? "Hat" : "Levels", spawn.transform);
            }
        }

        private static void MenuPosition(GameObject parent, string name, Transform target)
        {
            // Each position views its target from an offset of (2, 2, -6). The next line finds it
            // as a child by this same name and points it at the target.
            AddCameraPosition(parent, name, CameraPosition.CameraPositionGroup.Default, new Vector3(2f, 2f, -6f), false);
            parent.transform.Find(name).GetComponent<CameraPosition>().DesiredTarget = target;
        }
    }
}
