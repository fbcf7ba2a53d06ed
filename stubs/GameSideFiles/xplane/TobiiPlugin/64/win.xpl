Stand-in for win.xpl, the 64-bit Windows X-Plane plug-in that X-Plane 11 and 12 load from
Resources/plugins/TobiiPlugin/64. The desktop app ships it under xplane/TobiiPlugin/64 beside its executable and
copies it into the game (012 XPlaneBase); the game can't be had here, so this is plain text, not a plug-in.
