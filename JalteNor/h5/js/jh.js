//互认激活页面（jhnew.html、jh.html）共用，startDiv为页面的起始步骤
var users = [];
var selected = null;
var serialNumber = "";

function showdiv(id) {
    $(document.getElementById(id)).show();
}
function hidediv(id) {
    $(document.getElementById(id)).hide();
}
function showStep(id) {
    $(".step").hide();
    showdiv(id);
}
function showLoading(msg) {
    $("#loadingmsg").text(msg);
    $("#loading").show();
}
function showLoading2(msg) {
    showLoading(msg);
}
function closeLoading() {
    $("#loading").hide();
}
//取消/完成后回到起始步骤
function qx() {
    closeLoading();
    if (window.closePin) {
        closePin();
    }
    $("input:text, input:password").val("");
    users = [];
    selected = null;
    serialNumber = "";
    $("#list").empty();
    showStep(startDiv);
}
//验证码倒计时，id为发送按钮
function showDjs(id) {
    var btn = document.getElementById(id);
    var n = 60;
    btn.disabled = true;
    btn.value = n + "秒后重新获取";
    var timer = setInterval(function () {
        n--;
        if (n <= 0) {
            clearInterval(timer);
            btn.disabled = false;
            btn.value = "获取验证码";
        } else {
            btn.value = n + "秒后重新获取";
        }
    }, 1000);
}
function sendYzm(telId, btnId) {
    window.external.SendYzm($("#" + telId).val(), btnId);
}
function cx() {
    window.external.Cx($("#tel").val(), $("#yzm").val());
}
//主体列表，json为空时无数据
function showList(json) {
    closeLoading();
    users = json ? $.parseJSON(json) : [];
    var list = $("#list").empty();
    if (users.length == 0) {
        list.append($("<div></div>").text("未查询到主体信息"));
    }
    for (var i = 0; i < users.length; i++) {
        list.append(userRow(i));
    }
    showStep("divlist");
}
function userRow(i) {
    var row = $("<div class='row'></div>");
    row.append($("<span class='name'></span>").text(users[i].username));
    row.append($("<span class='code'></span>").text(users[i].usercode));
    row.append($("<input type='button' value='UKey激活' />").click(function () { ukeyJh(i); }));
    row.append($("<input type='button' value='移动证书激活' />").click(function () { appJh(i); }));
    return row;
}
function ukeyJh(i) {
    selected = users[i];
    showLoading("UKey读取中，请稍后。。。");
    window.external.GetUkeyInfo(selected.username, selected.usercode);
}
function appJh(i) {
    selected = users[i];
    window.external.GetQrCode();
}
function showQrCode(src) {
    $("#qrcode").attr("src", src);
    showStep("divqr");
}
function showForm(username, usercode) {
    $("#username").val(username);
    $("#usercode").val(usercode);
    $("#phone_number").val($("#phone_number").val() || $("#tel").val());
    showStep("divform");
}
//UKey信息，ZTK单位另带证书持有人和手机号
function setUkeyInfo(keyJson, owner, phone) {
    closeLoading();
    var key = keyJson ? $.parseJSON(keyJson) : null;
    if (!key || !key.signcert) {
        return;
    }
    serialNumber = key.serialNumber || "";
    if (owner) {
        $("#operateusername").val(owner);
    }
    if (phone) {
        $("#phone_number").val(phone);
    }
    showForm(selected.username, selected.usercode);
}
//移动证书扫码结果，msg不为空时不能激活
function setAppInfo(content, username, usercode, msg) {
    closeLoading();
    if (msg) {
        alert(msg);
        showStep("divlist");
        return;
    }
    serialNumber = "";
    showForm(username, usercode);
}
function saveHuiYuan() {
    window.external.SaveHuiYuan(serialNumber, $("#username").val(), $("#usercode").val(),
        $("#operateusername").val(), $("#phone_number").val(), $("#yzm2").val());
}
