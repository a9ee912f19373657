/*
 * Stand-in browser side of SvgPrintExport: prints an SVG element, or exports it as SVG, PNG,
 * JPEG or a one-page PDF holding the JPEG picture, and downloads the file when asked. The export
 * returns only a blob: URL of the file; bytes hands the file's content to the server as a stream.
 * sfexport.js (the linear gauge's export) uses print, export and download from here.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.SvgExport = {
    print: function (element) {
        if (!element) { return; }
        var frame = window.open('', '_blank');
        frame.document.write('<html><body>' + element.outerHTML + '</body></html>');
        frame.document.close();
        frame.focus();
        frame.print();
        frame.close();
    },
    export: function (type, fileName, svgId, orientation, allowDownload) {
        var svg = document.getElementById(svgId);
        if (!svg) { return Promise.resolve(''); }
        var markup = new XMLSerializer().serializeToString(svg);
        var svgUrl = 'data:image/svg+xml;charset=utf-8,' + encodeURIComponent(markup);
        var done = function (blob, extension) {
            return allowDownload ? window.sfBlazor.SvgExport.download(blob, fileName, extension) : URL.createObjectURL(blob);
        };
        if (type === 'SVG') { return Promise.resolve(done(new Blob([markup], { type: 'image/svg+xml' }), 'svg')); }
        return new Promise(function (resolve) {
            var image = new Image();
            var box = svg.getBoundingClientRect();
            image.onload = function () {
                var canvas = document.createElement('canvas');
                canvas.width = box.width; canvas.height = box.height;
                var context = canvas.getContext('2d');
                context.fillStyle = '#ffffff';
                context.fillRect(0, 0, canvas.width, canvas.height);
                context.drawImage(image, 0, 0);
                if (type === 'PNG') { canvas.toBlob(function (blob) { resolve(done(blob, 'png')); }, 'image/png'); return; }
                if (type === 'JPEG') { canvas.toBlob(function (blob) { resolve(done(blob, 'jpeg')); }, 'image/jpeg', 0.95); return; }
                var jpeg = canvas.toDataURL('image/jpeg', 0.95);
                resolve(done(window.sfBlazor.SvgExport.pdf(atob(jpeg.split(',')[1]), canvas.width, canvas.height, orientation), 'pdf'));
            };
            image.src = svgUrl;
        });
    },
    // Downloads a Blob under the name given (an extension it already has is kept); returns its blob: URL.
    download: function (blob, fileName, extension) {
        var url = URL.createObjectURL(blob);
        var link = document.createElement('a');
        link.href = url;
        link.download = /\.[A-Za-z0-9]+$/.test(fileName) ? fileName : fileName + '.' + extension;
        document.body.appendChild(link);
        link.click();
        link.remove();
        return url;
    },
    bytes: function (url) {
        return fetch(url).then(function (response) { return response.arrayBuffer(); }).then(function (buffer) { return new Uint8Array(buffer); });
    },
    // A one-page PDF (A4) with the JPEG picture scaled into the page, as a Blob.
    pdf: function (jpegBytes, width, height, orientation) {
        var pageW = orientation === 'landscape' ? 842 : 595, pageH = orientation === 'landscape' ? 595 : 842;
        var scale = Math.min((pageW - 40) / width, (pageH - 40) / height);
        var drawW = width * scale, drawH = height * scale;
        var content = 'q ' + drawW.toFixed(2) + ' 0 0 ' + drawH.toFixed(2) + ' 20 ' + (pageH - 20 - drawH).toFixed(2) + ' cm /Im0 Do Q';
        var objects = [
            '<< /Type /Catalog /Pages 2 0 R >>',
            '<< /Type /Pages /Kids [3 0 R] /Count 1 >>',
            '<< /Type /Page /Parent 2 0 R /MediaBox [0 0 ' + pageW + ' ' + pageH + '] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>',
            '<< /Type /XObject /Subtype /Image /Width ' + width + ' /Height ' + height + ' /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length ' + jpegBytes.length + ' >>\nstream\n' + jpegBytes + '\nendstream',
            '<< /Length ' + content.length + ' >>\nstream\n' + content + '\nendstream'
        ];
        var out = '%PDF-1.4\n', offsets = [];
        objects.forEach(function (body, i) { offsets.push(out.length); out += (i + 1) + ' 0 obj\n' + body + '\nendobj\n'; });
        var xref = out.length;
        out += 'xref\n0 ' + (objects.length + 1) + '\n0000000000 65535 f \n';
        offsets.forEach(function (o) { out += ('0000000000' + o).slice(-10) + ' 00000 n \n'; });
        out += 'trailer\n<< /Size ' + (objects.length + 1) + ' /Root 1 0 R >>\nstartxref\n' + xref + '\n%%EOF';
        return new Blob([Uint8Array.from(out, function (c) { return c.charCodeAt(0); })], { type: 'application/pdf' });
    }
};
