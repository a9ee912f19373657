/*
 * Stand-in browser side of the speech-to-text button (SfSpeechToText, used by 003's dictation):
 * the sfBlazor.SpeechToText functions the component calls. It drives the browser's speech
 * recognition and reports start, results (interim and final), end and errors to the component.
 * A browser without speech recognition reports a not-supported error.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.SpeechToText = (function () {
    var recognizers = {};

    return {
        startListening: function (dataId, dotNetRef, language, interim) {
            var Recognition = window.SpeechRecognition || window.webkitSpeechRecognition;
            if (!Recognition) {
                dotNetRef.invokeMethodAsync('OnSpeechError', 'not-supported', 'Speech recognition is not supported in this browser.');
                return;
            }
            var recognition = new Recognition();
            recognition.lang = language || navigator.language;
            recognition.interimResults = !!interim;
            recognition.continuous = true;
            recognition.onstart = function () { dotNetRef.invokeMethodAsync('OnSpeechStarted'); };
            recognition.onend = function () {
                delete recognizers[dataId];
                dotNetRef.invokeMethodAsync('OnSpeechEnded');
            };
            recognition.onerror = function (e) { dotNetRef.invokeMethodAsync('OnSpeechError', e.error || 'error', e.message || ''); };
            recognition.onresult = function (e) {
                for (var i = e.resultIndex; i < e.results.length; i++) {
                    dotNetRef.invokeMethodAsync('OnTranscript', e.results[i][0].transcript, !e.results[i].isFinal);
                }
            };
            recognizers[dataId] = recognition;
            recognition.start();
        },

        stopListening: function (dataId) {
            var recognition = recognizers[dataId];
            if (recognition) { recognition.stop(); }
        }
    };
})();
