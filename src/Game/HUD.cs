/*
 * Drives the debug interface by toggling which of the address field, connect button, start button
 * and device prompt are visible. It forwards the typed address through connectButtonClick.
 * Per-buddy stats are drawn with immediate-mode GUI. BaseState and Buddies are assigned from
 * outside and read on each OnGUI pass, which draws nothing until Buddies is set.
 */
using System;
using Elbevo.Core.ECS.Entities;
using Elbevo.Core.ECS.Types;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Elbevo.Game
{
    public class HUD : MonoBehaviour
    {
        [SerializeField] private TMP_InputField ipPort;
        [SerializeField] private Button startButton;
        [SerializeField] private Button connectButton;
        [SerializeField] private GameObject pickDeviceText;
        public BaseState BaseState { get; set; }
        public BuddyState[] Buddies { get; set; }

        [SerializeField] public UnityEvent<string> connectButtonClick;

        private void Awake()
        {
            // Added in Awake and removed in OnDestroy, so the listener lives exactly as long as
            // this component.
            connectButton.onClick.AddListener(OnClickConnectButton);
        }

        private void OnDestroy()
        {
            connectButton.onClick.RemoveListener(OnClickConnectButton);
        }

        public void SwitchToStartButton()
        {
            startButton.gameObject.SetActive(true);
            connectButton.gameObject.SetActive(false);
            ipPort.gameObject.SetActive(false);
        }

        public void HideDebugUi()
        {
            ShowInputDeviceText(false);
            ipPort.gameObject.SetActive(false);
            connectButton.gameObject.SetActive(false);
            startButton.gameObject.SetActive(false);
        }

        public void ShowIpPortInput(bool value)
        {
            ipPort.gameObject.SetActive(value);
            connectButton.gameObject.SetActive(value);
            // The start button is always shown in the opposite state to the address input and
            // connect button.
            startButton.gameObject.SetActive(!value);
        }

        public void ShowStartButton(bool value)
        {
            startButton.gameObject.SetActive(value);
        }

        public void ShowInputDeviceText(bool value)
        {
            pickDeviceText.SetActive(value);
        }

        private void OnClickConnectButton()
        {
            // Passes the raw field text; no parsing of address or port happens here.
            connectButtonClick?.Invoke(ipPort.text);
        }

        private void OnGUI()
        {
            if (Buddies == null)
                return;

            for (var i = 0; i < Buddies.Length; i++)
            {
                var buddy = Buddies[i];
                // Id 0 marks an empty slot. Skipped rows still reserve their 20-pixel line, so row
                // i always sits at y = 10 + 20i.
                if (buddy._id == 0)
                    continue;

                // The arrow marks the row whose index equals the base's active buddy index.
                GUI.Label(new Rect(10, 10 + i * 20, 300, 20),
                    $"Health: {buddy._health:000}, Ammo: {buddy._ammo:000}, {buddy._weaponType}" +
                    (BaseState._activeBuddyIndex == i ? "<-" : ""));
            }

            if (Buddies.Length == 0)
                return;

            // A fixed y of 90 places the separator below the first four rows, which sit at y 10 to
            // 70.
            GUI.Label(new Rect(10, 90, 300, 20), "-------------------");
            GUI.Label(new Rect(10, 110, 300, 20), EnumToText(BaseState._boxOrderType));
        }

        private string EnumToText(BoxBuildType boxBuildType)
        {
            switch (boxBuildType)
            {
                case BoxBuildType.None:
                    return "Kein Bauauftrag";
                case BoxBuildType.Pistol:
                    return "Pistole";
                case BoxBuildType.Grenade:
                    return "Granade";
                case BoxBuildType.Drone:
                    return "Buddy";
                case BoxBuildType.Bazooka:
                    return "Bazooka";
                case BoxBuildType.SuperBuddy:
                    return "Superbuddy";
                case BoxBuildType.Vehicle:
                    return "Panzer";
                default:
                    // An unlisted build type throws, so every new enum member needs a label here.
                    throw new ArgumentOutOfRangeException(nameof(boxBuildType), boxBuildType, null);
            }
        }
    }
}
