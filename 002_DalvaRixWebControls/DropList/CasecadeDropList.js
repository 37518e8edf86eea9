/*
 * Client script of CascadeDropList, served through WebResource.axd. The control's inline script
 * creates a DropList, registers one drop-down per level and every item, then calls InitControl,
 * which writes the drop-downs where the script stands and fills each level with the children of
 * the value chosen above it.
 */
function DropList(name, topParentValue, useCookie) {
    this.name = name;
    this.topParentValue = topParentValue;
    this.useCookie = useCookie;
    this.selects = [];
    this.items = [];
}

DropList.prototype.AddSelect = function (id, name, pleaseSelect) {
    this.selects.push({ id: id, name: name, pleaseSelect: pleaseSelect });
};

DropList.prototype.AddSelectItem = function (text, parentValue, value, selected) {
    this.items.push({ text: text, parentValue: parentValue, value: value, selected: selected == 'true' });
};

DropList.prototype.InitControl = function () {
    var self = this, values = [], parent = this.topParentValue, i, j;
    for (i = 0; i < this.selects.length; i++) {
        document.write('<select id="' + this.selects[i].id + '" name="' + this.selects[i].name + '"></select>');
    }
    // The items the server marked, level by level, each a child of the one chosen above it.
    for (i = 0; i < this.selects.length; i++) {
        for (j = 0; j < this.items.length; j++) {
            if (this.items[j].selected && this.items[j].parentValue == parent) {
                values.push(this.items[j].value);
                parent = this.items[j].value;
                break;
            }
        }
        if (values.length <= i) {
            break;
        }
    }
    if (values.length == 0 && this.useCookie) {
        values = this.ReadCookie();
    }
    this.Fill(0, values);
    for (i = 0; i < this.selects.length; i++) {
        (function (level) {
            document.getElementById(self.selects[level].id).onchange = function () { self.Fill(level + 1, []); };
        })(i);
    }
};

// Refills the levels from level on with the children of the value chosen one level up, and
// chooses values[level], values[level + 1], ... where they are among the options.
DropList.prototype.Fill = function (level, values) {
    var chosen = [], i, j;
    for (i = level; i < this.selects.length; i++) {
        var select = document.getElementById(this.selects[i].id);
        var parent = i == 0 ? this.topParentValue : document.getElementById(this.selects[i - 1].id).value;
        select.options.length = 0;
        select.options.add(new Option(this.selects[i].pleaseSelect, ''));
        for (j = 0; parent !== '' && j < this.items.length; j++) {
            if (this.items[j].parentValue == parent) {
                select.options.add(new Option(this.items[j].text, this.items[j].value));
            }
        }
        select.value = values[i - level] || '';
        if (select.selectedIndex < 0) {
            select.selectedIndex = 0;
        }
    }
    if (this.useCookie) {
        for (i = 0; i < this.selects.length; i++) {
            chosen.push(document.getElementById(this.selects[i].id).value);
        }
        document.cookie = this.name + '=' + encodeURIComponent(chosen.join(',')) + '; path=/';
    }
};

DropList.prototype.ReadCookie = function () {
    var cookies = document.cookie.split('; ');
    for (var i = 0; i < cookies.length; i++) {
        if (cookies[i].indexOf(this.name + '=') == 0) {
            return decodeURIComponent(cookies[i].substring(this.name.length + 1)).split(',');
        }
    }
    return [];
};

function CasecadeDropList_AttachEvent(element, eventName, handler, arg) {
    element.addEventListener(eventName, function () { handler(arg); }, false);
}
