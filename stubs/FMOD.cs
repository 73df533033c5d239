// Stand-in for the FMOD Studio audio library and its Unity integration (namespaces FMOD,
// FMOD.Studio and FMODUnity), written for this project. Emitters, events, channel groups and DSPs
// keep the values set on them and play nothing; an FFT DSP reports a spectrum with no channels.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FMOD {

    public enum RESULT {
        OK
    }

    public enum DSP_TYPE {
        FFT
    }

    public enum DSP_FFT {
        WINDOWSIZE,
        WINDOWTYPE,
        SPECTRUMDATA
    }

    public enum DSP_FFT_WINDOW {
        HANNING
    }

    public enum CHANNELCONTROL_DSP_INDEX {
        HEAD
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DSP_PARAMETER_FFT {
        public int numchannels;

        // One spectrum a channel; nothing plays, so there are none.
        public float[][] spectrum {
            get { return new float[numchannels][]; }
        }
    }

    public class DSP {
        // One zeroed DSP_PARAMETER_FFT in unmanaged memory, shared by every DSP and never freed,
        // so that callers can read it with Marshal.PtrToStructure.
        private static IntPtr emptyFft;

        internal DSP_TYPE type;
        private readonly Dictionary<int, int> intParameters = new Dictionary<int, int>();

        public RESULT setParameterInt(int index, int value) {
            intParameters[index] = value;
            return RESULT.OK;
        }

        public RESULT getParameterData(int index, out IntPtr data, out uint length) {
            int size = Marshal.SizeOf<DSP_PARAMETER_FFT>();
            if (emptyFft == IntPtr.Zero) {
                emptyFft = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(new DSP_PARAMETER_FFT(), emptyFft, false);
            }
            data = emptyFft;
            length = (uint)size;
            return RESULT.OK;
        }
    }

    public class ChannelGroup {
        private readonly List<DSP> dsps = new List<DSP>();

        public RESULT addDSP(int index, DSP dsp) {
            dsps.Add(dsp);
            return RESULT.OK;
        }

        public RESULT release() {
            dsps.Clear();
            return RESULT.OK;
        }
    }

    public class System {
        public RESULT createDSPByType(DSP_TYPE type, out DSP dsp) {
            dsp = new DSP();
            dsp.type = type;
            return RESULT.OK;
        }
    }
}

namespace FMOD.Studio {

    public class EventInstance {
        private readonly ChannelGroup channelGroup = new ChannelGroup();
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public RESULT getChannelGroup(out ChannelGroup group) {
            group = channelGroup;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value) {
            parameters[name] = value;
            return RESULT.OK;
        }
    }
}

namespace FMODUnity {

    public static class RuntimeManager {
        public static bool allMuted;

        public static FMOD.System LowlevelSystem { get; } = new FMOD.System();

        public static void MuteAllEvents(bool muted) {
            allMuted = muted;
        }
    }

    public class StudioEventEmitter : UnityEngine.MonoBehaviour {
        public FMOD.Studio.EventInstance EventInstance = new FMOD.Studio.EventInstance();

        private bool playing;

        public void Play() {
            playing = true;
        }

        public void Stop() {
            playing = false;
        }

        public bool IsPlaying() {
            return playing;
        }

        public void SetParameter(string name, float value) {
            EventInstance.setParameterValue(name, value);
        }
    }
}
