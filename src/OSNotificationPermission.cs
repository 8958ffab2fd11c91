/*
 * Notification permission states: not yet determined, authorized or denied.
 */
using UnityEngine;

public enum OSNotificationPermission
{
    NotDetermined,
    Authorized,
    Denied
}
