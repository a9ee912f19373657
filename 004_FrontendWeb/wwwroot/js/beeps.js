// Short notification sounds made with Web Audio: talranorBeep (calibration finished) and
// alertBeep (signal verification warning).
(function () {
    let audio = null;
    function tone(frequency, ms) {
        try {
            audio = audio || new (window.AudioContext || window.webkitAudioContext)();
            const osc = audio.createOscillator();
            const gain = audio.createGain();
            osc.type = "sine";
            osc.frequency.value = frequency;
            gain.gain.value = 0.15;
            osc.connect(gain);
            gain.connect(audio.destination);
            osc.start();
            osc.stop(audio.currentTime + ms / 1000);
        } catch (e) { /* no audio device */ }
    }
    window.talranorBeep = { once: function () { tone(880, 180); } };
    window.alertBeep = { once: function () { tone(440, 350); } };
})();
