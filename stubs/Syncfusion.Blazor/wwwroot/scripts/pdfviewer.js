// Stand-in browser side of SfPdfViewer2 (replaces the vendor's PDF viewer script): shows a PDF
// in an iframe, from a URL or from a stream sent by the server (through a blob URL).
(function () {
    const sf = window.sfBlazor = window.sfBlazor || {};
    function release(frame) {
        if (frame && frame.dataset.sfBlob) {
            URL.revokeObjectURL(frame.dataset.sfBlob);
            delete frame.dataset.sfBlob;
        }
    }
    sf.PdfViewer = {
        showUrl(frame, url) {
            if (!frame) {
                return;
            }
            release(frame);
            frame.src = url;
        },
        async showStream(frame, streamReference) {
            if (!frame || !streamReference) {
                return;
            }
            const buffer = await streamReference.arrayBuffer();
            release(frame);
            const url = URL.createObjectURL(new Blob([buffer], { type: 'application/pdf' }));
            frame.dataset.sfBlob = url;
            frame.src = url;
        }
    };
})();
