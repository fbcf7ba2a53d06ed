/* Stands in for the SimConnect native adapter (Tobii.Oem.Gaming.SimConnectNativeAdapter.dll) that
 * 028's SimConnect calls. Plain stand-in: the simulator library loads, a connection opens, no
 * system event arrives, and the last camera move is kept, so a host can read it back
 * (StandIn_LastCamera). */
static float last_camera[6];
static int camera_moves;

int SimConnectAdapter_LoadLibrary(void) { return 1; }

int SimConnectAdapter_Open(const char *name, void *window, unsigned int user_event, void *event_handle, unsigned int config_index) { return 1; }

int SimConnectAdapter_Close(void) { return 1; }

int SimConnectAdapter_SubscribeToSystemEvent(unsigned int event_id, const char *system_event_name) { return 1; }

int SimConnectAdapter_GetNextDispatch(int *event_received, unsigned int *event_id, int *quit)
{
    *event_received = 0;
    return 1;
}

int SimConnectAdapter_CameraSetRelative6Dof(float delta_x, float delta_y, float delta_z, float pitch_deg, float bank_deg, float heading_deg)
{
    last_camera[0] = delta_x;
    last_camera[1] = delta_y;
    last_camera[2] = delta_z;
    last_camera[3] = pitch_deg;
    last_camera[4] = bank_deg;
    last_camera[5] = heading_deg;
    camera_moves++;
    return 1;
}

int StandIn_LastCamera(float *camera)
{
    int i;
    for (i = 0; i < 6; i++)
    {
        camera[i] = last_camera[i];
    }

    return camera_moves;
}
