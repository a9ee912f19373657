/*
 * Stand-in browser side of the linear gauge's export and print (sfExport), on top of svgexport.js:
 * exportToImage turns the gauge's SVG into a PNG, JPEG or SVG file, downloads it when asked and
 * otherwise returns it as a data URL (the PDF export splits that at "base64,"); downloadPdf saves
 * the PDF the server built; print prints the gauge's element.
 */
import './svgexport.js';

window.sfExport = {
    exportToImage: function (type, fileName, svgId, allowDownload) {
        return window.sfBlazor.SvgExport.export(type, fileName, svgId, null, allowDownload).then(function (url) {
            if (!url || allowDownload) { return ''; }
            return fetch(url).then(function (response) { return response.blob(); }).then(function (blob) {
                URL.revokeObjectURL(url);
                return new Promise(function (resolve) {
                    var reader = new FileReader();
                    reader.onload = function () { resolve(reader.result); };
                    reader.readAsDataURL(blob);
                });
            });
        });
    },
    downloadPdf: function (base64, fileName) {
        var bytes = Uint8Array.from(atob(base64), function (c) { return c.charCodeAt(0); });
        window.sfBlazor.SvgExport.download(new Blob([bytes], { type: 'application/pdf' }), fileName, 'pdf');
    },
    print: function (id) {
        window.sfBlazor.SvgExport.print(document.getElementById(id));
    }
};
