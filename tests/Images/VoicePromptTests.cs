using System;
using System.IO;
using System.Linq;
using System.Text;
using NAudio.Wave;
using WeldaRex;
using WeldaRex.voice_prompt;
using Xunit;

namespace Tests.Images
{
    public class VoicePromptTests
    {
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "i4_vp_" + Guid.NewGuid().ToString("N"));

        static VoicePromptTests()
        {
            Directory.CreateDirectory(Dir);
            // The codec programs AudioUtil starts: the stand-in built by stubs/AudioCodec/build.sh.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            AudioUtil._tempPath = Path.Combine(root, "stubs", "AudioCodec", "bin");
        }

        private static string Wav(int samples)
        {
            string fn = Path.Combine(Dir, "prompt.wav");
            using (var w = new WaveFileWriter(fn, new WaveFormat(16000, 16, 1)))
            {
                for (int i = 0; i < samples; i++) w.WriteSample((float)(0.5 * Math.Sin(i * 2 * Math.PI * 500 / 16000)));
            }
            return fn;
        }

        private static header_media_fs_t Project()
        {
            string csv = Path.Combine(Dir, "tone.csv");
            File.WriteAllLines(csv, new[] {
                "Channel,Duration (ms),Musical Scale (index),Envelope Attack Time (ms),Volume Attack,Envelope Decay Time (ms),Volume Sustain,Envelope Release Time (ms),Comment",
                "0,100,10,5,80,5,60,5,",
                "0,50,22,5,80,5,60,5,Beep",
                "0,200,13,5,80,5,60,5,Low" });
            var fs = new header_media_fs_t();
            fs.TONE_TABLE = new header_tone_table_t { _element = AudioUtil.getToneSample(csv) };
            fs.AUDIO_TABLE = new header_media_table_t();
            fs.AUDIO_TABLE._element.Add(new media_element_t { _data = AudioUtil.conver2imagebin(Wav(1600), "24000", "16000"), bit_rate = "24000" });
            var events = new header_event_language { comment = "English" };
            events._element.Add(new event_element_t { event_id = 0x10, prompt_type = 0x00, data_index = 1 });
            events._element.Add(new event_element_t { event_id = 0x11, prompt_type = 0x80, data_index = 0 });
            events._element.ForEach(e => e.combinePromptIndex());
            fs.EVENT_TABLE_LANGUAGE.Add(events);
            fs.NUMBER_FOR_LANG.Add(new header_media_table_t());
            fs.EVENT_TABLE_LANGUAGE_CODE.Add(Encoding.UTF8.GetBytes("en"));
            return fs;
        }

        [Fact]
        public void PromptImageIsWrittenAndReadBackWithItsTables()
        {
            header_media_fs_t fs = Project();
            Assert.Equal(new[] { "Beep", "Low" }, fs.TONE_TABLE._element.Select(t => t.comment));
            Assert.Equal(24, fs.TONE_TABLE._element[0]._data.Length);
            byte[] audio = fs.AUDIO_TABLE._element[0]._data;
            Assert.Equal(1602, audio.Length);

            byte[] image = new AudioDataWriter(fs, true, null).image_data;
            image = OptionalInformation.changeImageVersion(FileSystemTable.ImageName.AUDIO_DATA, image, new byte[] { 2, 2, 0, 0, 0, 0 }).ToArray();

            var ads = new AudioDataStruct(image);
            header_media_fs_t back = ads._header_media_fs;
            Assert.Equal("2.2.0.0.0.0", ads._image_header.ToVersionString());
            Assert.Equal(audio, back.AUDIO_TABLE._element[0]._data);
            Assert.Equal(fs.TONE_TABLE._element[1]._data, back.TONE_TABLE._element[1]._data);
            Assert.Equal(new byte[] { 0x01, 0x80 }, back.EVENT_TABLE_LANGUAGE[0]._element.Select(e => e.prompt_index));
            Assert.Equal("en", Encoding.UTF8.GetString(back.EVENT_TABLE_LANGUAGE_CODE[0]));
            Assert.Equal(2, ads.getDataCount());

            string events = Path.Combine(Dir, "EventSetting279c.csv");
            File.WriteAllLines(events, new[] { "0x10,LowBattery", "0x11,PowerOn" });
            AudioUtil._file_event_setting_279c = events;
            var rows = ads.toCompareData()._listData;
            Assert.Equal(new[] { "LowBattery (0x10)", "PowerOn (0x11)" }, rows.Select(r => r["name"]));
            Assert.EndsWith(",File", rows[1]["content"]);
        }

        // A second language with no number prompts of its own: its code is still read back.
        [Fact]
        public void SecondLanguageWithoutNumberPromptsIsReadBack()
        {
            header_media_fs_t fs = Project();
            var german = new header_event_language { comment = "Deutsch" };
            german._element.Add(new event_element_t { event_id = 0x10, prompt_type = 0x00, data_index = 1 });
            german._element.ForEach(e => e.combinePromptIndex());
            fs.EVENT_TABLE_LANGUAGE.Add(german);
            fs.EVENT_TABLE_LANGUAGE_CODE.Add(Encoding.UTF8.GetBytes("de"));

            byte[] image = new AudioDataWriter(fs, true, null).image_data;
            image = OptionalInformation.changeImageVersion(FileSystemTable.ImageName.AUDIO_DATA, image, new byte[] { 2, 2, 0, 0, 0, 0 }).ToArray();

            header_media_fs_t back = new AudioDataStruct(image)._header_media_fs;
            Assert.Equal(new[] { "en", "de" }, back.EVENT_TABLE_LANGUAGE_CODE.Select(c => Encoding.UTF8.GetString(c)));
        }

        [Fact]
        public void PromptDecodesToWavAndProjectSavesAndLoads()
        {
            header_media_fs_t fs = Project();
            var wav = new MemoryStream();
            AudioUtil.playWav(fs.AUDIO_TABLE._element[0]._data, wav);
            using (var r = new WaveFileReader(new MemoryStream(wav.ToArray())))
            {
                Assert.Equal(16000, r.WaveFormat.SampleRate);
                Assert.InRange(r.SampleCount, 1600, 1602);
                var frame = r.ReadNextSampleFrame();
                Assert.InRange(frame[0], -0.05f, 0.05f);
            }

            fs.TONE_TABLE._element[0].comment = "Beep & <Low>";
            string apc = Path.Combine(Dir, "project.apc");
            new AudioDataAPC().save(fs, apc);
            var loaded = new header_media_fs_t { TONE_TABLE = new header_tone_table_t { _element = new System.Collections.Generic.List<tone_element_t>() }, AUDIO_TABLE = new header_media_table_t() };
            new AudioDataAPC().load(loaded, apc);
            Assert.Equal(fs.TONE_TABLE._element[0]._data, loaded.TONE_TABLE._element[0]._data);
            Assert.Equal("Beep & <Low>", loaded.TONE_TABLE._element[0].comment);
            Assert.Equal(fs.AUDIO_TABLE._element[0]._data, loaded.AUDIO_TABLE._element[0]._data);
            Assert.Equal(0x11, loaded.EVENT_TABLE_LANGUAGE[0]._element[1].event_id);
            Assert.Equal("RIFF", Encoding.ASCII.GetString(loaded.AUDIO_TABLE._element[0]._wav_data, 0, 4));
        }

        [Fact]
        public void Prompt32kDecodesWithoutAClickAtItsFlagByte()
        {
            var wav = new MemoryStream();
            AudioUtil.playWav(AudioUtil.conver2imagebin(Wav(1600), "24000", AudioUtil.SampleRate32K), wav);
            using (var r = new WaveFileReader(new MemoryStream(wav.ToArray())))
            {
                Assert.Equal(32000, r.WaveFormat.SampleRate);
                float[] s = Enumerable.Range(0, (int)r.SampleCount).Select(i => r.ReadNextSampleFrame()[0]).ToArray();
                // The input peaks at 0.5; the flag byte must not decode as a full-scale sample.
                Assert.InRange(s.Max(Math.Abs), 0.4f, 0.6f);
            }
        }
    }
}
